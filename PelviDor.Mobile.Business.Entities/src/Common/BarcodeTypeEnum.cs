namespace PelviDor.Mobile.Business.Entities.Common
{
    /// <summary>
    /// Normal is value 0, so an unset BarcodeTypeEnum reads as Normal.
    /// </summary>
    public enum BarcodeTypeEnum
    {
        Normal,
        Continuous,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NormalRead = 2,
        ContinuousRead = 3,
        BarcodeReader = 4,
    };
}
