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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        GeneralBusiness,
        Sync = Synchronization,
    }
}
