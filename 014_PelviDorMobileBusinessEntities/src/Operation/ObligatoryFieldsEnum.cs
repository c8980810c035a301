namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Implicit values from 0 follow declaration order. AllowsGeofence sits among the signature and
    /// capture requirements, so reordering would renumber every member after it.
    /// </summary>
    public enum ObligatoryFieldsEnum
    {
        MustSelectSignerType,
        MustFillPersonalIdInSignature,
        Capture1IsMandatory,
        Capture2IsMandatory,
        Capture3IsMandatory,
        SignerNameLockedToCustomerName,
        MustFillPinInSignature,
        MustSetSignerNameManually,
        MustMakeCapture1ForReturn,
        AllowsGeofence,
        MustFillPersonalIdInPhotoSignature,
        MustSetSignerNameManuallyInPhotoSignature
    }
}
