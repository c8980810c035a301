/*
 * Payload describing one synchronization attempt: whether it was full, automatic and successful,
 * counts of downloaded references, services and messages, and counts of data and images still
 * pending upload.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationSynchronizationAttemptedModel : MobileOperationBaseModel
    {
        public bool FullSync { get; set; }

        public bool AutoSync { get; set; }

        public bool SyncSuccess { get; set; }

        public int DownloadedReferences { get; set; }

        public int DownloadedServices { get; set; }

        public int DownloadedMessages { get; set; }

        public int PendingUploadData { get; set; }

        public int PendingUploadImages { get; set; }
    }
}
