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
        SignatureMustValidateServiceFiscalId,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NotSignDoubt = 12,
        MustValidateFiscalIdOnSignature = AllowsNextPalletCodeInputAutomatically,
        PartialServiceEnabled = 14,
        AllVolumesMustBeReadWhenSigning = ServiceWithUnreadVolumesNotAllowed,
        AllowsManualSignTypeInput = 16,
        AllowsPaperSignTypeInput = 17,
        AllowsElectronicSignTypeInput = 18,
        AllowsPhonIdTypeInput = 19,
        AllowsPackageVolumeCapture = 20,
        AllowsPackageWillBeLeftOnTheDoor = 21,
        AllowsPackageWillBeLeftOnTheDoorWithDescription = 22,
        AllowsMultipleServiceSignature = 23,
        AllowsNonDocumentedFormat = 24,
        AllowsPalletCode = 25,
        AllowsPalletCodeRequired = 26,
        AllowsNextPalletCodeInputAutomatically = 27,
    }
}
