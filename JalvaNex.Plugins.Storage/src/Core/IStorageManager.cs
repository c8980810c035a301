using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Storage.Core
{
    /// <summary>
    /// The app's files and folders, rooted in its data folder. Paths are relative to a
    /// <see cref="StorageLocation"/> unless the method takes an absolute one.
    /// </summary>
    public interface IStorageManager : IStorageEncryptionManager
    {
        #region Paths

        string PathCombine(params string[] paths);

        /// <summary>
        /// The absolute path of a path of the location.
        /// </summary>
        string NativePath(StorageLocation location, string path);

        string GetDirectoryName(string path);

        string GetFileNameWithoutExtension(string path);

        /// <summary>
        /// The extension with its dot, as ".jpg"; empty when there is none.
        /// </summary>
        string GetFileExtension(string path);

        #endregion

        #region Folders

        Task EnsureFolderExistsAsync(string fullPath);

        Task<bool> FolderExistsAsync(StorageLocation location, string path);

        /// <summary>
        /// The files (or folders) of a folder whose names match the pattern ("*" and "?"; empty
        /// means all), in the folder's subfolders too when recursive. A missing folder has none.
        /// </summary>
        Task<IEnumerable<IFileInfo>> GetFilesInAsync(StorageLocation location, bool recursive, string path, string searchPattern = "", SearchMode searchMode = SearchMode.Files);

        #endregion

        #region Files

        Task<bool> FileExistsAsync(string fullPath);

        Task<bool> FileExistsAsync(StorageLocation location, string path);

        /// <summary>
        /// Deletes the file; a missing file is already deleted.
        /// </summary>
        Task DeleteFileAsync(string fullPath);

        Task DeleteFileAsync(StorageLocation location, string path);

        Task WriteFileAsync(StorageLocation location, StorageMode mode, string path, string content);

        Task WriteFileAsync(StorageLocation location, StorageMode mode, string path, Stream content);

        /// <summary>
        /// Writes the stream, from its current position, as the file at the absolute path.
        /// </summary>
        Task WriteFileAsync(StorageMode mode, string fullPath, Stream content);

        /// <summary>
        /// The file's text, or null when it is missing or cannot be read.
        /// </summary>
        Task<string> TryReadTextFileAsync(StorageLocation location, string path);

        /// <summary>
        /// The file's bytes, or null when it is missing or cannot be read.
        /// </summary>
        Task<byte[]> TryReadBinaryFileAsync(StorageLocation location, string path);

        /// <summary>
        /// Returns the stream's content, from its current position, gzip-compressed in a new
        /// stream positioned at its start.
        /// </summary>
        Task<Stream> CompressStreamAsync(Stream content);

        #endregion
    }
}
