using PelviDor.Mobile.Business.Entities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// Reads sync results and sync types: whether a result holds an error, and whether a sync type
    /// downloads (reference data, services or messages) or uploads (the mobile operations).
    /// </summary>
    public static class SyncExtensions
    {
        /// <summary>
        /// A connection or persistence error flag in the result.
        /// </summary>
        public static bool HasError(this SyncResultEnum result)
        {
            return result.Has(SyncResultEnum.ConnectionError) || result.Has(SyncResultEnum.PersistenceError);
        }

        public static bool IsDownloadType(this SyncTypeEnum syncType)
        {
            return (syncType & (SyncTypeEnum.ReferenceData | SyncTypeEnum.Services | SyncTypeEnum.Messages)) != 0;
        }

        public static bool IsUploadType(this SyncTypeEnum syncType)
        {
            return (syncType & SyncTypeEnum.MobileOperations) != 0;
        }
    }
}
