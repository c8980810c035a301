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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Pending = ToUpload,
        Sent = Uploaded,
        Failed = Error,
    }
}
