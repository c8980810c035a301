/*
 * Tracks which records a sync has already processed, per sync type, so an interrupted sync can
 * skip them when it runs again. UpdateAsync appends one JSON line per record to a file whose name
 * holds the sync type and both snapshot IDs. The three ReconcileSnapshotsAsync overloads check for
 * such a file with ExistAsync, read it back with GetProcessedItemsAsync, and keep only records
 * that are new or changed. The DeleteAsync overloads remove these files. All members share one
 * storage manager and one lazily resolved path manager factory.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Plugins.Storage.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    public static class SyncProcessedItems
    {
        /// <summary>
        /// Resolved from the IoC container when the class is first used, so IStorageManager must be
        /// registered before any member here runs.
        /// </summary>
        private static readonly IStorageManager _storageManager = MvvmCross.Mvx.IoCProvider.Resolve<IStorageManager>();

        private static IAsyncLoadableFactory<IPathManager> _pathManagerFactory;
        /// <summary>
        /// Resolves the factory on first access and then reuses the cached instance.
        /// </summary>
        private static IAsyncLoadableFactory<IPathManager> PathManagerFactory
        { get { return _pathManagerFactory ?? (_pathManagerFactory = MvvmCross.Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IPathManager>>()); } }

        public static async Task UpdateAsync(Guid currentSnapshotID, Guid newSnapshotID, Dictionary<Guid, byte[]> processedItems,
            SyncTypeEnum syncType)
        {
            var logMethod = new MethodLog($"SyncProcessedItems Update");
            await logMethod.LogEnterAsync($"Current snapshot: {currentSnapshotID.ToString()}, New snapshot: {newSnapshotID.ToString()}, SyncType {syncType.ToString()}");
            // An empty dictionary returns before any file is touched, so no file is created for
            // this snapshot pair. A null dictionary throws here, outside the try block.
            if (processedItems.Count == 0)
            {
                await logMethod.LogExitAsync("No processed items to update");
                return;
            }
            try
            {
                // For example, sync type value 2 with snapshots A and B gives "2_A_B", with no
                // extension. GetProcessedItemsAsync later splits this name on '_' to recover both
                // GUIDs.
                var fileName = GetSyncProcessedItemsFilename(currentSnapshotID, newSnapshotID, syncType);
                var location = (await PathManagerFactory.LoadAndGetInstanceAsync()).GetSyncProcessedItemsLocation();
                var fullFileLocation = _storageManager.PathCombine(location, fileName);
                // GetProcessedItemsAsync splits the content on line breaks and parses each piece
                // as one record. A RecordUID written twice to the same file makes the reader's
                // Dictionary.Add throw; the reconcile methods catch that and return their input
                // unfiltered.
                foreach (KeyValuePair<Guid, byte[]> processedItem in processedItems)
                {
                    // Stored as List<byte> so Json.NET writes the row version as an array of
                    // numbers, which the reader deserializes back into the same type.
                    ProcessedRecord processedRecord = new ProcessedRecord() { RecordUID = processedItem.Key, RowVersion = processedItem.Value.ToList() };
                    await _storageManager.WriteFileAsync(StorageLocation.Data, StorageMode.Append, fullFileLocation, JsonConvert.SerializeObject(processedRecord));
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, not reported to the caller, and any records appended
                // before the failure stay in the file.
                await logMethod.LogErrorAsync(ex);
            }
            await logMethod.LogExitAsync();
        }

        public static async Task DeleteAsync(Guid currentSnapshotID, Guid newSnapshotID, SyncTypeEnum syncType)
        {
            // The pattern "type_current*" matches every file of this sync type that started from
            // the current snapshot, whatever its target snapshot.
            var searchPattern = GetCurrentSnapshotSearchPattern(currentSnapshotID, syncType);
            var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
            var syncRequirementsLocation = pathManager.GetSyncProcessedItemsLocation();
            // Exceptions from path lookup or deletion reach the caller, unlike in the
            // parameterless overload.
            await pathManager.DeleteFilesAsync(syncRequirementsLocation, searchPattern);
        }
        
        /// <summary>
        /// Clears the processed-items location for all sync types. A failure is queued as an
        /// application error operation and not rethrown.
        /// </summary>
        public static async Task DeleteAsync()
        {
            Exception deleteEx = null;
            try
            {
                var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
                var syncRequirementsLocation = pathManager.GetSyncProcessedItemsLocation();
                await pathManager.DeleteFilesAsync(syncRequirementsLocation);
            }
            catch (Exception ex)
            {
                deleteEx = ex;
            }
            if (deleteEx != null)
            {
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(deleteEx, false);
            }
        }

        /// <summary>
        /// True when any file named "type_*" exists for this sync type, whatever its snapshots.
        /// </summary>
        public static async Task<bool> ExistAsync(SyncTypeEnum syncType)
        {
            var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
            var location = pathManager.GetSyncProcessedItemsLocation();
            var searchPattern = GetSyncTypeSearchPattern(syncType);
            return await pathManager.HasFilesInAsync(location, searchPattern);                
        } 
        /// <summary>
        /// Returns Guid.Empty snapshots and an empty dictionary when no file matches. Otherwise
        /// only the first file returned by GetFilesInAsync is read.
        /// </summary>
        private static async Task<ProcessRecordsList> GetProcessedItemsAsync(SyncTypeEnum syncType)
        {
            ProcessRecordsList processRecords = new ProcessRecordsList { NewSnapshot = Guid.Empty, CurrentSnapshot = Guid.Empty };
            var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
            var location = pathManager.GetSyncProcessedItemsLocation();

            var searchPattern = GetSyncTypeSearchPattern(syncType);
            var file = (await _storageManager.GetFilesInAsync(StorageLocation.Data, false, location, searchPattern)).FirstOrDefault();
            var fileName = file != null ? file.FileName : "";
            if (!String.IsNullOrEmpty(fileName))
            {
                // "2_A_B" splits into ["2", "A", "B"]. A name with fewer parts throws
                // IndexOutOfRangeException, and a part that is not a GUID throws FormatException.
                var parsedFileName = _storageManager.GetFileNameWithoutExtension(fileName).Split('_');
                processRecords.CurrentSnapshot = new Guid(parsedFileName[1]);
                processRecords.NewSnapshot = new Guid(parsedFileName[2]);

                Dictionary<Guid, ProcessedRecord> procesedRecords = new Dictionary<Guid, ProcessedRecord>();
                var fileContent = await _storageManager.TryReadTextFileAsync(StorageLocation.Data, _storageManager.PathCombine(location, fileName));
                if (!String.IsNullOrEmpty(fileContent))
                {
                    // Splitting on both '\n' and '\r' turns "\r\n" into an empty entry, which the
                    // filter drops, so either line ending style parses.
                    foreach (var newLine in fileContent
                                            .Split(new char[] { '\n', '\r' })
                                            .Where(s => !String.IsNullOrEmpty(s)))
                    {
                        ProcessedRecord processedRecord = JsonConvert.DeserializeObject<ProcessedRecord>(newLine);
                        // Throws on a repeated RecordUID, which aborts reading the whole file.
                        procesedRecords.Add(processedRecord.RecordUID, processedRecord);
                    }
                }
                processRecords.ProcessedRecords = new Dictionary<Guid, ProcessedRecord>(procesedRecords);                
            }
            return processRecords;
        }

        public static async Task<List<ServiceDetails>> ReconcileSnapshotsAsync(List<ServiceDetails> serviceDetails)
        {
            Exception reconcileEx = null;
            try
            {
                var syncType = SyncTypeEnum.Services;
                // Checking for the file first means a sync with nothing recorded returns the input
                // list unchanged.
                if (await ExistAsync(syncType))
                {
                    var processedItems = await GetProcessedItemsAsync(syncType);

                    // A record is kept when it was never processed or its row version has changed
                    // since. For example, with X recorded as [0,1], an incoming X with [0,2] is
                    // kept, X with [0,1] is dropped, and an unrecorded Y is kept.
                    return serviceDetails.Where(s => !processedItems.ProcessedRecords.ContainsKey(s.RecordUID) ||
                        (processedItems.ProcessedRecords.ContainsKey(s.RecordUID) && 
                        !ByteArraysEqual(processedItems.ProcessedRecords[s.RecordUID].RowVersion, s.RowVersion))).ToList();
                }
            }
            catch (Exception ex)
            {
                reconcileEx = ex;
            }
            if (reconcileEx != null)
            {
                // Errors are queued rather than rethrown, and the full unfiltered list is returned
                // so that no record is lost.
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(reconcileEx, false);
            }
            return serviceDetails;
        }

        public static async Task<List<UserMessage>> ReconcileSnapshotsAsync(List<UserMessage> userMessages)
        {
            Exception reconcilEx = null;
            try
            {
                // Messages are matched against the LastTraces file, using the same new-or-changed
                // filter as services.
                var syncType = SyncTypeEnum.LastTraces;
                if (await ExistAsync(syncType))
                {
                    var processedItems = await GetProcessedItemsAsync(syncType);

                    return userMessages.Where(s => !processedItems.ProcessedRecords.ContainsKey(s.RecordUID) ||
                        (processedItems.ProcessedRecords.ContainsKey(s.RecordUID) &&
                        !ByteArraysEqual(processedItems.ProcessedRecords[s.RecordUID].RowVersion, s.RowVersion))).ToList();
                }
            }
            catch (Exception ex)
            {
                reconcilEx = ex;
            }
            if (reconcilEx != null)
            {
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(reconcilEx, false);
            }
            return userMessages;        
        }

        public static async Task<List<ReferenceRecord>> ReconcileSnapshotsAsync(List<ReferenceRecord> referenceRecords, bool isFirstSync)
        {
            // On a first sync every reference record is returned without looking for a
            // processed-items file.
            if (isFirstSync)
            {
                return referenceRecords;
            }
            try
            {
                var syncType = SyncTypeEnum.ReferenceData;
                if (await ExistAsync(syncType))
                {
                    var processedItems = await GetProcessedItemsAsync(syncType);

                    return referenceRecords.Where(s => !processedItems.ProcessedRecords.ContainsKey(s.RecordUID) ||
                        (processedItems.ProcessedRecords.ContainsKey(s.RecordUID) &&
                        !ByteArraysEqual(processedItems.ProcessedRecords[s.RecordUID].RowVersion, s.RowVersion))).ToList();
                }
            }
            catch (Exception ex)
            {
                // Reported inside the catch block, and the unfiltered list is then returned.
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(ex, false);
            }
            return referenceRecords;
        }
        /// <summary>
        /// Parsed form of one file: the snapshot IDs from its name, and its records keyed by
        /// RecordUID.
        /// </summary>
        private class ProcessRecordsList
        {
            public Dictionary<Guid, ProcessedRecord> ProcessedRecords { get; set; }
            public Guid CurrentSnapshot { get; set; }
            public Guid NewSnapshot { get; set; }

            public ProcessRecordsList()
            {
                ProcessedRecords = new Dictionary<Guid, ProcessedRecord>();
            }
        }
        /// <summary>
        /// Shape of each JSON line in a processed-items file.
        /// </summary>
        private class ProcessedRecord
        {
            public Guid RecordUID { get; set; }
            public List<byte> RowVersion { get; set; }
        }

        private static string GetCurrentSnapshotSearchPattern(Guid currentSnapshotID, SyncTypeEnum syncType)
        {
            // Type value 2 and snapshot A give "2_A*".
            string searchPattern = String.Format("{0}_{1}*", (int)syncType, currentSnapshotID);
            return searchPattern;
        }

        private static string GetSyncTypeSearchPattern(SyncTypeEnum syncType)
        {
            // Type value 2 gives "2_*", which matches files for any snapshot pair of that type.
            string searchPattern = String.Format("{0}_*", (int)syncType);
            return searchPattern;
        }

        private static string GetSyncProcessedItemsFilename(Guid currentSnapshotID, Guid newSnapshotID,
            SyncTypeEnum syncType)
        {
            string filename = String.Format("{0}_{1}_{2}", (int)syncType, currentSnapshotID, newSnapshotID);
            return filename;
        }

        /// <summary>
        /// Two nulls or the same instance count as equal; one null does not. Otherwise the lists
        /// must have the same length and the same bytes in the same order.
        /// </summary>
        private static bool ByteArraysEqual(List<byte> b1, List<byte> b2)
        {            
            if (Object.ReferenceEquals(b1, b2))
                return true;

            if (b1 == null || b2 == null)
                return false;

            if (b1.Count != b2.Count)
                return false;

            for (int i = 0; i < b1.Count; i++)
                if (b1[i] != b2[i])
                    return false;
            
            return true;
        }
    }
}
