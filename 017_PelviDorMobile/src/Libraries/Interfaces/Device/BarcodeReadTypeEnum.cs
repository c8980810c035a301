namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    /// <summary>
    /// The values are set explicitly to 0 and 1; keep them fixed if they are stored as numbers.
    /// </summary>
    public enum BarcodeReadTypeEnum
    {
        Single = 0,
        Continuous = 1
    }
}
