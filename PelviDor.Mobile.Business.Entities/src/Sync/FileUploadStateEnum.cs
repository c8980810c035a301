namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Values start at 1, so 0 is not a member.
    /// </summary>
    public enum FileUploadStateEnum
    {
        ToUpload = 1,
        Uploaded = 2,
        Error = 3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Pending = ToUpload,
        Sent = Uploaded,
        Failed = Error,
    }
}
