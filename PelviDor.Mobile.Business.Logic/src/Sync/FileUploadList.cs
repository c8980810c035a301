using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using JalvaNex.Plugins.Logger.Core;
using JalvaNex.Plugins.Storage.Core;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// The files (photos, signatures, documents) queued for upload with the operation they belong
    /// to. The list is loaded from the local store once and every change is written through.
    /// </summary>
    public class FileUploadList
    {
        #region Attributes

        /// <summary>
        /// Used when the antiquity parameters have no value.
        /// </summary>
        private const int DefaultDaysAntiquity = 7;

        private readonly IResourceAccess<FileUpload> _dataAccess;
        private readonly List<FileUpload> _files = new List<FileUpload>();
        private readonly AsyncLock _lock = new AsyncLock();

        #endregion Attributes

        #region Constructors

        private FileUploadList(Store store)
        {
            _dataAccess = store?.FileUploads ?? throw new ArgumentNullException("FileUploads");
        }

        /// <summary>
        /// The single list, loaded from the store on first await.
        /// </summary>
        public static readonly AsyncLazy<FileUploadList> Instance = new AsyncLazy<FileUploadList>(async () =>
        {
            var list = new FileUploadList(Mvx.IoCProvider.Resolve<Store>());
            await list.LoadAsync();
            return list;
        });

        private async Task LoadAsync()
        {
            _files.AddRange(await _dataAccess.SelectAsync());
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Queues a file saved at fileLocation; the entry gets a new id when it has none.
        /// </summary>
        public async Task AddAsync(string fileLocation, FileUpload fileUpload)
        {
            if (fileUpload.Id == Guid.Empty)
            {
                fileUpload.Id = Guid.NewGuid();
            }

            if (string.IsNullOrEmpty(fileUpload.FileName))
            {
                fileUpload.FileName = fileLocation;
            }

            using (await _lock.LockAsync())
            {
                await _dataAccess.UpdateOrInsertAsync(fileUpload);
                _files.Add(fileUpload);
            }
        }

        /// <summary>
        /// The files still pending, oldest first.
        /// </summary>
        public async Task<List<FileUpload>> GetFilesToUploadAsync()
        {
            using (await _lock.LockAsync())
            {
                return _files.Where(f => f.State == FileUploadStateEnum.Pending).OrderBy(f => f.CreationDate).ToList();
            }
        }

        /// <summary>
        /// Sets the state of every entry of that file (one file can belong to several operations).
        /// </summary>
        public async Task UpdateFileUploadAsync(string fileName, FileUploadStateEnum state)
        {
            using (await _lock.LockAsync())
            {
                var stateDate = DateTime.Now.GetCurrentDateTime();
                foreach (var file in _files.Where(f => f.FileName == fileName))
                {
                    file.State = state;
                    file.StateDate = stateDate;
                    await _dataAccess.UpdateAsync(file);
                }
            }
        }

        /// <summary>
        /// The files queued for a service (their AuxInfo holds its number).
        /// </summary>
        public List<FileUpload> GetServiceFiles(string serviceNumber)
        {
            using (_lock.Lock())
            {
                return _files.Where(f => f.AuxInfo == serviceNumber).ToList();
            }
        }

        /// <summary>
        /// The files on disk that can be sent by hand, by type: the queued ones still in the upload
        /// folder, and the logs. Types without files are left out.
        /// </summary>
        public async Task<IDictionary<FileUploadTypeEnum, IEnumerable<IFileInfo>>> GetFilesAsync()
        {
            var result = new Dictionary<FileUploadTypeEnum, IEnumerable<IFileInfo>>();
            var storageManager = Mvx.IoCProvider.Resolve<IStorageManager>();
            var filesOnDisk = (await storageManager.GetFilesInAsync(StorageLocation.GeneratedUploadPath, true, "")).ToList();

            List<FileUpload> queued;
            using (await _lock.LockAsync())
            {
                queued = _files.ToList();
            }

            foreach (var byType in queued.GroupBy(f => f.FileUploadType))
            {
                var names = new HashSet<string>(byType.Select(f => System.IO.Path.GetFileName(f.FileName)));
                var files = filesOnDisk.Where(f => names.Contains(f.FileName)).ToList();
                if (files.Count > 0)
                {
                    result[byType.Key] = files;
                }
            }

            if (Mvx.IoCProvider.TryResolve<ILogger>(out var logger))
            {
                var logs = (await logger.GetExistingLogsAsync()).ToList();
                if (logs.Count > 0)
                {
                    result[FileUploadTypeEnum.Logs] = logs;
                }
            }

            return result;
        }

        /// <summary>
        /// Forgets the files already sent more than ImageDaysAntiquity days ago (7 when the
        /// parameter has no value) and deletes them from the upload folder; pending files are kept.
        /// </summary>
        public async Task DeleteOldFilesAsync()
        {
            var days = await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>().GetParamAsync(ParametersEnum.ImageDaysAntiquity, 0);
            var limit = DateTime.Now.GetCurrentDateTime().AddDays(-(days > 0 ? days : DefaultDaysAntiquity));
            var storageManager = Mvx.IoCProvider.Resolve<IStorageManager>();

            using (await _lock.LockAsync())
            {
                foreach (var file in _files.Where(f => f.State == FileUploadStateEnum.Sent && f.StateDate < limit).ToList())
                {
                    await storageManager.DeleteFileAsync(StorageLocation.GeneratedUploadPath, file.FileName);
                    await _dataAccess.DeleteAsync(file);
                    _files.Remove(file);
                }
            }
        }

        /// <summary>
        /// Deletes the log files last written more than LoggingAntiquity days ago (7 when the
        /// parameter has no value).
        /// </summary>
        public async Task DeleteOldLogsAsync()
        {
            if (!Mvx.IoCProvider.TryResolve<ILogger>(out var logger))
            {
                return;
            }

            var days = await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>().GetParamAsync(ParametersEnum.LoggingAntiquity, 0);
            var limit = DateTime.Now.AddDays(-(days > 0 ? days : DefaultDaysAntiquity));
            var storageManager = Mvx.IoCProvider.Resolve<IStorageManager>();

            foreach (var log in await logger.GetExistingLogsAsync())
            {
                if (System.IO.File.GetLastWriteTime(log.FileFullPath) < limit)
                {
                    await storageManager.DeleteFileAsync(log.FileFullPath);
                }
            }
        }

        #endregion Public methods
    }
}
