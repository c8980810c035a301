namespace PelviDor.Mobile.Libraries.Logging
{
    /// <summary>
    /// Stored as the int position, so add new values only at the end.
    /// </summary>
    public enum LogCategoryEnum
    {
        Database,
        FileCheck,
        Images,
        FatalErrors,
        Synchronization,
        Exhaustive,
        PushNotifications,
        Activity,
        Geocoding,
        Routing
    }
}
