using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Each StringValue is the decimal text of the enum value. Manifest and DeliveryInAgencyFile
    /// take 8 and 9 implicitly, so their codes only stay correct while they remain in this order.
    /// </summary>
    public enum FileUploadTypeEnum
    {
        [StringValue("1")]
        Signatures = 1,
        [StringValue("2")]
        Images = 2,
        [StringValue("3")]
        Documents = 3,
        [StringValue("4")]
        Logs = 4,
        [StringValue("5")]
        MOBackups = 5,
        [StringValue("6")]
        Database = 6,
        [StringValue("7")]
        ActivityLog = 7,
        [StringValue("8")]
        Manifest,
        [StringValue("9")]
        DeliveryInAgencyFile,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Activities = 10,
        ImageSignature = 12,
        ImagePhoto = 13,
        ImageDocumentPhoto = 14,
        DebugLogFile = 15,
        ErrorMobileOperation = 16,
        ActivityLogFile = 17,
        DocumentPhoto = 18,
        ManifestPhoto = 19,
        NotificationSignature = 20,
        [StringValue("1")]
        Signature = Signatures,
        [StringValue("2")]
        Image = Images,
        [StringValue("2")]
        Photo = Images,
    }
}
