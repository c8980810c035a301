namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Numbered implicitly from 0 (Downloading = 0 to Success = 3). Downloading is therefore the
    /// default value, and inserting a member shifts the members after it.
    /// </summary>
    public enum SyncStateEnum
    {
        Downloading,
        Uploading,
        Error,
        Success,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Complete = 4,
    }
}
