/*
 * Finds log files under a "Logs" folder through the storage manager it is given. Both the native
 * path and the file listing use StorageLocation.Root with that relative folder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Storage.Core;

namespace JalvaNex.Plugins.Logger.Core
{
    /// <summary>
    /// Keeps the log files in the "Logs" folder of the app's data folder.
    /// </summary>
    public class Logger : ILogger
    {
        private readonly IStorageManager _storageManager;

        public string LogBasePath => "Logs";

        /// <summary>
        /// With the local StorageManager, the location is ignored and this resolves to "Logs" under
        /// its data folder.
        /// </summary>
        public string LogBaseNativePath => _storageManager.NativePath(StorageLocation.Root, LogBasePath);

        public Logger(IStorageManager storageManager)
        {
            _storageManager = storageManager ?? throw new ArgumentNullException(nameof(storageManager));
        }

        /// <summary>
        /// Lists the top level only, with every file name matching. With the local StorageManager,
        /// a missing folder gives an empty list.
        /// </summary>
        public Task<IEnumerable<IFileInfo>> GetExistingLogsAsync()
            => _storageManager.GetFilesInAsync(StorageLocation.Root, false, LogBasePath);
    }
}
