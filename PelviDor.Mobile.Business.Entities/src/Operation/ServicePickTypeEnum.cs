namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are 1, 2, 3 and 6, so values 4 and 5 are not members.
    /// </summary>
    public enum ServicePickTypeEnum
    {
        BarcodeRead = 1,

        // El codigo se ha escrito a mano
        UserTyped = 2,

        // El codigo se ha recogido de la lista
        FromList = 3,

        // importado de mapas
        FromMaps = 6,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        BarcodeContext = 7,
        Manual = 8,
        ConfirmationCollection = 9,
        OtherPickup = 10,
        FromPlanRoute = 11,
        ParcelAndEnvelopePickType = 12,
        NotAppliable = 13,
        Barcode = 14,
        QuickService = 15,
        Packages = 16,
        Normal = 17,
        PendingPickup = 18,
        PendingManual = 19,
        ReturnBullet = 20,
        Deleted = 21,
        Pickup = 22,
        NationalRetention = 23,
        WithoutPick = 24,
        ConfirmAll = 25,
        FromServices = 26,
        Unknown = 27,
        ManualEntry = 28,
    }
}
