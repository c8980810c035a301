using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Sync;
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

        #endregion Public methods
    }
}
