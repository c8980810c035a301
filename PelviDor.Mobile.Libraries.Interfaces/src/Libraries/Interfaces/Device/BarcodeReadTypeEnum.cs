namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    /// <summary>
    /// The values are set explicitly to 0 and 1; keep them fixed if they are stored as numbers.
    /// </summary>
    public enum BarcodeReadTypeEnum
    {
        Single = 0,
        Continuous = 1,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Camera = 2,
        None = 3,
        Normal = Single,
        OneRead = Single,
    }
}
