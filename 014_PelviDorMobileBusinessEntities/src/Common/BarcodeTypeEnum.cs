namespace PelviDor.Mobile.Business.Entities.Common
{
    /// <summary>
    /// Normal is value 0, so an unset BarcodeTypeEnum reads as Normal.
    /// </summary>
    public enum BarcodeTypeEnum
    {
        Normal,
        Continuous,
    };
}
