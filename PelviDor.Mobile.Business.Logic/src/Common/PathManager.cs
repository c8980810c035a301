/*
 * Resolves the storage folders for photos, signatures, MO backups and documents from configuration
 * parameters. Each path first has the storage card path replaced by its configured substitute.
 * Then CreateDirectoryAsync creates the folder, checks that it exists and tries listing it. Each
 * category has a pair lookup that tries the default folder before the alternative and reports
 * which one worked, plus one lookup for each folder alone. LoadAsync creates the fixed relative
 * folders for sync items and temporary images. The rest builds image file names, deletes or counts
 * files, and maps an upload type to its candidate folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Plugins.Storage.Core;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public class PathManager : IPathManager, IAsyncLoadable
    {

        /// <summary>
        /// Appended by both file name builders, so every generated image name ends with it.
        /// </summary>
        public const string ImageFilesExtension = ".jpg";

        #region Properties
        /// <summary>
        /// Parameters are read through this factory on every lookup; this class keeps no copy, so
        /// each call reads the current values.
        /// </summary>
        public IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }

        protected IStorageManager StorageManager { get; }

        #endregion

        #region Constructors
        public PathManager(IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
                           IStorageManager storageManager)
        {
            ParametersManagerFactory = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
            StorageManager = storageManager ?? throw new ArgumentNullException(nameof(storageManager));
        }
        #endregion

        #region Init
        /// <summary>
        /// Resolves the two fixed relative folder names against the Root location and makes sure
        /// both folders exist.
        /// </summary>
        public async Task LoadAsync()
        {
            await StorageManager.EnsureFolderExistsAsync(StorageManager.NativePath(StorageLocation.Root, GetSyncProcessedItemsLocation()));
            await StorageManager.EnsureFolderExistsAsync(StorageManager.NativePath(StorageLocation.Root, GetTemporaryPhotoImageLocation()));
        }
        #endregion

        #region Fotos
        /// <summary>
        /// Returns Default with the default path when that folder is usable, otherwise Alternative
        /// with the alternative path, or None with an empty string when neither works.
        /// </summary>
        public Task<Tuple<PathTypeEnum, string>> GetPhotoLocationAsync()
            => GetPathAsync(ParametersEnum.ImagesPath, ParametersEnum.ImagesSubstitutePath);
        /// <summary>
        /// Single lookups return the usable path, or the string value of PathTypeEnum.None when the
        /// folder cannot be created or read.
        /// </summary>
        public Task<string> GetDefaultPhotoLocationAsync()
            => GetPathAsync(ParametersEnum.ImagesPath);
        public Task<string> GetAlternativePhotoLocationAsync()
            => GetPathAsync(ParametersEnum.ImagesSubstitutePath);

        /// <summary>
        /// A state longer than two characters is cut to its last two; for example service "S1" and
        /// state "OPEN" give "S1-", then the 12 digit yyMMddHHmmss stamp, then "-EN-", the GUID and
        /// ".jpg".
        /// </summary>
        public static string GetImageFilename(string serviceNumber, DateTime date, Guid imageID, string state)
            => $"{serviceNumber}-{date:yyMMddHHmmss}-{(state.Length > 2 ? state.Substring(state.Length - 2) : state)}-{imageID}{ImageFilesExtension}";

        /// <summary>
        /// Same layout as GetImageFilename, with the document capture type inserted between the
        /// state suffix and the GUID.
        /// </summary>
        public static string GetDocumentPhotoFilename(string serviceNumber, DateTime date, Guid imageID, string state, string documentCaptureTypeId)
            => $"{serviceNumber}-{date:yyMMddHHmmss}-{(state.Length > 2 ? state.Substring(state.Length - 2) : state)}-{documentCaptureTypeId}-{imageID}{ImageFilesExtension}";
        #endregion

        #region Errores MO
        /// <summary>
        /// Rewrites a configured path so that it points at the substitute folder when one is set,
        /// and creates that substitute folder first. For example, with card path "/card" and
        /// substitute "/alt", "/card/img" becomes "/alt/img". With no substitute the replacement
        /// equals the card path, so the path comes back unchanged.
        /// </summary>
        public async Task<string> GetUsableStorageCardPathAsync(string path)
        {
            var storageCardPath = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.StorageCardPath);
            var storageCardSubstitute = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.StorageCardSubstitute);

            if(!String.IsNullOrEmpty(storageCardSubstitute))
            {
                await StorageManager.EnsureFolderExistsAsync(StorageManager.NativePath(StorageLocation.Root, storageCardSubstitute));
            }

            // The substitute wins whenever it is non-empty; otherwise the card path itself is
            // used.
            string storageCardFullPath = String.IsNullOrEmpty(storageCardSubstitute) ? storageCardPath : storageCardSubstitute;
            // The empty check matters because every string contains "" and String.Replace throws
            // ArgumentException on an empty old value.
            if(storageCardPath != "" && path.Contains(storageCardPath))
            {
                path = path.Replace(storageCardPath, storageCardFullPath);
            };

            return path;
        }

        #endregion

        #region Firma

        public Task<Tuple<PathTypeEnum, string>> GetSignatureLocationAsync()
            => GetPathAsync(ParametersEnum.SignaturesPath, ParametersEnum.SignaturesSubstitutePath);
        public Task<string> GetDefaultSignatureLocationAsync()
            => GetPathAsync(ParametersEnum.SignaturesPath);
        public Task<string> GetAlternativeSignatureLocationAsync()
            => GetPathAsync(ParametersEnum.SignaturesSubstitutePath);

        #endregion

        #region Errores MO

        /// <summary>
        /// MO backup folders follow the same default-then-alternative rule as the other categories.
        /// </summary>
        public Task<Tuple<PathTypeEnum, string>> GetMOBackupPathAsync()
            => GetPathAsync(ParametersEnum.MOBackupFirstPath, ParametersEnum.MOBackupSecondPath);
        public Task<string> GetDefaultMOBackupPathAsync()
            => GetPathAsync(ParametersEnum.MOBackupFirstPath);
        public Task<string> GetAlternativeMOBackupPathAsync()
            => GetPathAsync(ParametersEnum.MOBackupSecondPath);

        #endregion

        #region Documents

        public Task<Tuple<PathTypeEnum, string>> GetDocumentPathAsync()
            => GetPathAsync(ParametersEnum.DocumentsPath, ParametersEnum.DocumentsSubstitutePath);
        public Task<string> GetDefaultDocumentPathAsync()
            => GetPathAsync(ParametersEnum.DocumentsPath);
        public Task<string> GetAlternativeDocumentPathAsync()
            => GetPathAsync(ParametersEnum.DocumentsSubstitutePath);

        #endregion

        #region File Managment
        /// <summary>
        /// These locations are relative names; LoadAsync and other callers resolve them against the
        /// Root storage location.
        /// </summary>
        public string GetSyncProcessedItemsLocation()
            => "Sync";
        public string GetTemporaryPhotoImageLocation()
            => $"TempImages";
        /// <summary>
        /// The current execution file sits in the same TempExecution folder that
        /// GetAssignmentsLocation returns.
        /// </summary>
        public string GetCurrentExecutionPath()
            => StorageManager.PathCombine($"TempExecution", "currentexecution.json");
        
        public string GetAssignmentsLocation()
            => $"TempExecution";

        #endregion

        #region Private

        /// <summary>
        /// Returns true only when the folder exists after creation and its files can be listed. It
        /// returns false early when the path lies under the card folder (or its substitute) and
        /// that folder is absent.
        /// </summary>
        private async Task<Boolean> CreateDirectoryAsync(string path)
        {
            var storageCardPath = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.StorageCardPath);
            var storageCardSubstitute = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.StorageCardSubstitute);

            if(!String.IsNullOrEmpty(storageCardSubstitute))
            {
                await StorageManager.EnsureFolderExistsAsync(StorageManager.NativePath(StorageLocation.Root, storageCardSubstitute));
            }

            string storageCardFullPath = String.IsNullOrEmpty(storageCardSubstitute) ? storageCardPath : storageCardSubstitute;

            // Checking the card folder before creating anything keeps a path on an absent card
            // from being created as an ordinary folder.
            if (path.Contains(storageCardFullPath) && !await StorageManager.FolderExistsAsync(StorageLocation.Root, storageCardFullPath))
            {
                //Si el path pertecene a la tarjeta de memora, no existe, no se puede crear
                return false;
            }

            // The result of the ensure call is not trusted; the existence check below confirms the
            // folder is really there.
            await StorageManager.EnsureFolderExistsAsync(StorageManager.NativePath(StorageLocation.Root, path));

            //Si se ha podido crear
            if (!await StorageManager.FolderExistsAsync(StorageLocation.Root, path))
            {
                return false;
            }

            //Validar path creado con tarjeta de memória
            try
            {
                // The listing result is discarded; only whether it throws matters, and a throw
                // marks the folder as unusable.
                var folderFiles = await StorageManager.GetFilesInAsync(StorageLocation.Root, false, path, "", SearchMode.Files);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both paths are resolved before any folder is tried. The alternative folder is only
        /// created when the default one fails, so a working default never touches the alternative.
        /// </summary>
        private async Task<Tuple<PathTypeEnum, String>> GetPathAsync(ParametersEnum defaultPathParam, ParametersEnum alternativePathParam)
        {
            String path = "";

            string defaultPath = await ParametersManagerFactory.GetParamAsync<String>(defaultPathParam);
            defaultPath = await GetUsableStorageCardPathAsync(defaultPath);
            string alternativePath = await ParametersManagerFactory.GetParamAsync<String>(alternativePathParam);
            alternativePath = await GetUsableStorageCardPathAsync(alternativePath);

            PathTypeEnum pathType = PathTypeEnum.None;

            if (await CreateDirectoryAsync(defaultPath))
            {
                path = defaultPath;
                pathType = PathTypeEnum.Default;
            }
            else if (await CreateDirectoryAsync(alternativePath))
            {
                path = alternativePath;
                pathType = PathTypeEnum.Alternative;
            }
            return new Tuple<PathTypeEnum, string>(pathType, path);
        }

        /// <summary>
        /// On failure this returns the string form of PathTypeEnum.None, not null or empty.
        /// </summary>
        private async Task<String> GetPathAsync(ParametersEnum pathParam)
        {
            string path = await ParametersManagerFactory.GetParamAsync<String>(pathParam);
            path = await GetUsableStorageCardPathAsync(path);

            if (await CreateDirectoryAsync(path))
            {
                return path;
            }
            return PathTypeEnum.None.GetStringVal();
        }

        /// <summary>
        /// An empty search pattern is passed through to GetFilesInAsync unchanged.
        /// </summary>
        public Task DeleteFilesAsync(String path) => DeleteFilesAsync(path, "");

        public async Task DeleteFilesAsync(String path, string searchPattern)

        {
            // A missing folder is not an error; there is nothing to delete, so it returns quietly.
            if (!await StorageManager.FolderExistsAsync(StorageLocation.Root, path))
            {
                return;
            }

            var files = await StorageManager.GetFilesInAsync(StorageLocation.Root, false, path, searchPattern, SearchMode.Files);
            var celem = files.Count();
            foreach (var file in files)
            {
                // Each listed file is checked again before deletion, using the folder path joined
                // with the file name.
                if(await StorageManager.FileExistsAsync(StorageLocation.Root, StorageManager.PathCombine(path, file.FileName)))
                {
                    await StorageManager.DeleteFileAsync(StorageLocation.Root, StorageManager.PathCombine(path, file.FileName));
                }
            }
        }

        /// <summary>
        /// True when at least one file in the folder matches the pattern. Unlike DeleteFilesAsync,
        /// it does not check that the folder exists first.
        /// </summary>
        public async Task<bool> HasFilesInAsync(String path, string searchPattern)
        {
            return (await StorageManager.GetFilesInAsync(StorageLocation.Root, false, path, searchPattern, SearchMode.Files)).Count() > 0;
        }

        #endregion

        #region Helper Methods

        

        /// <summary>
        /// Photo, signature, document and MO types add both the default and the alternative folder.
        /// Each lookup creates its folder as a side effect and yields the None string when it
        /// fails. The two log types add a single path from the logging singleton. Any other type
        /// gives an empty list.
        /// </summary>
        public async Task<IList<string>> GetPathsAsync(FileUploadTypeEnum type)
        {
            List<string> paths = new List<string>();

            switch (type)
            {
                case FileUploadTypeEnum.ImageSignature:
                    paths.Add(await GetDefaultSignatureLocationAsync());
                    paths.Add(await GetAlternativeSignatureLocationAsync());
                    break;
                case FileUploadTypeEnum.ImagePhoto:
                    paths.Add(await GetDefaultPhotoLocationAsync());
                    paths.Add(await GetAlternativePhotoLocationAsync());
                    break;
                case FileUploadTypeEnum.ImageDocumentPhoto:
                    paths.Add(await GetDefaultDocumentPathAsync());
                    paths.Add(await GetAlternativeDocumentPathAsync());
                    break;
                case FileUploadTypeEnum.DebugLogFile:
                    paths.Add(Libraries.Logging.LoggingManager.Instance.LogBasePath);
                    break;
                case FileUploadTypeEnum.ErrorMobileOperation:
                    paths.Add(await GetDefaultMOBackupPathAsync());
                    paths.Add(await GetAlternativeMOBackupPathAsync());
                    break;
                case FileUploadTypeEnum.ActivityLogFile:
                    paths.Add(Libraries.Logging.LoggingManager.Instance.ActivityLogPath);
                    break;
            }

            return paths;

        }
        #endregion

    }
}
