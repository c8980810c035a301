namespace JalvaNex.Plugins.Device.Core
{
    /// <summary>
    /// The battery's charge in bands: Critical at 5% or less, Low at 15% or less.
    /// </summary>
    public enum BatteryLevelEnum
    {
        Unknown,
        Critical,
        Low,
        Normal
    }
}
