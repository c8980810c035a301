namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Unknown is 0, so it is the default value.
    /// </summary>
    public enum ServiceBarcodeTypeEnum
    {
        Unknown = 0,
        Barcode12 = 1,
        Barcode19 = 2,
        Barcode22 = 3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Service = Barcode19,
        Volume = Barcode22,
        Retour = Barcode12,
        GENE = 7,
        SOURCE = 8,
        OldEan128 = Barcode12,
        Ean19 = Barcode19,
        Ean22 = Barcode22,
        Barcode22Digits = Barcode22,
        ParcelBc = Barcode22,
        Invalid = 14,
    }
}
