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
        Routing,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        GeneralBusiness,
        Sync = Synchronization,
    }
}
