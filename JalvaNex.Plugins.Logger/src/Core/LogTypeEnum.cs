namespace JalvaNex.Plugins.Logger.Core
{
    /// <summary>
    /// The weight of a log entry.
    /// </summary>
    public enum LogTypeEnum
    {
        Info,
        Error,
        Fatal
    }
}
