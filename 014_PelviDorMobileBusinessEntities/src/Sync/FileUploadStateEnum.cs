namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Values start at 1, so 0 is not a member.
    /// </summary>
    public enum FileUploadStateEnum
    {
        ToUpload = 1,
        Uploaded = 2,
        Error = 3
    }
}
