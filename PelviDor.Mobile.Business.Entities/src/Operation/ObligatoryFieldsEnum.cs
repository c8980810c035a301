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
        MustSetSignerNameManuallyInPhotoSignature,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        GeoLocalitzation = 12,
        ServiceDonatBitField = DepositOnDelivery,
        ServiceFotoBitField = 14,
        ServiceSignatureNombrePropiaBitField = 15,
        ServiceFotoSignatureNombrePropiaBitField = 16,
        ServiceSignatureNombreTitularBitField = 17,
        ServiceTipoFirmanteBitField = 18,
        IncomingPackageCapture = 19,
        DeliveryCapture = 20,
        PickingCapture = 21,
        Exemption = 22,
        DepositOnDelivery = 23,
        OperatorCode = 24,
        DeliveryTime = 25,
        CollectedPayment = 26,
        ReturnOnDeliverySender = 27,
        BarCodeConfirmation = 28,
        OnlyDeliveredAfternoon = 29,
        OtherOneTimeDelivery = 30,
    }
}
