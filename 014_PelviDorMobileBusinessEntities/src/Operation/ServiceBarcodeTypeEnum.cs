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
    }
}
