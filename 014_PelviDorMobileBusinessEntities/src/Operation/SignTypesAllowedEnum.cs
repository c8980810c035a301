namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Implicit values from 0 follow declaration order. Members mix sign-type rules with volume and
    /// multi-service rules.
    /// </summary>
    public enum SignTypesAllowedEnum
    {
        SignatureCaptureTypeNotAllowed,
        PhotoCaptureTypeNotAllowed,
        MailCaptureTypeNotAllowed,
        NoSignatureCaptureTypeNotAllowed,
        VolumeManagmentPerVolume,
        MultiServiceNotAllowed,
        PartialServiceNotAllowed,
        MultiServicesWithReturnNotAllowed,
        ServiceWithUnreadVolumesNotAllowed,
        CitiboxCaptureTypeNotAllowed,
        MandatorySignatureCaptureNotAllowed,
        SignatureMustValidateServiceFiscalId
    }
}
