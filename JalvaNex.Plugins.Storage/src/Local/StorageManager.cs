/*
 * Reads and writes the app's files under a single data folder on the local file system. Every
 * location-based method first resolves its path through NativePath, which ignores the location,
 * and writing methods create the missing folders first through PrepareWrite. The Task-returning
 * members mostly run synchronously and return tasks that are already complete. The Try readers
 * return null on I/O failure, while the other members let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Core.Services;

namespace JalvaNex.Plugins.Storage.Local
{
    /// <summary>
    /// The app's files on the local file system, rooted in the app's data folder given at
    /// construction (on Android the app's files folder).
    /// </summary>
    public class StorageManager : IStorageManager
    {
        #region Properties

        /// <summary>
        /// The app's data folder, where every <see cref="StorageLocation"/> is.
        /// </summary>
        public string DataFolder { get; }

        #endregion

        public StorageManager(string dataFolder)
        {
            if (string.IsNullOrEmpty(dataFolder))
            {
                // An empty string throws here too, not only null.
                throw new ArgumentNullException(nameof(dataFolder));
            }

            // A relative folder is resolved against the process's current folder at construction,
            // and later calls do not change it.
            DataFolder = Path.GetFullPath(dataFolder);
        }

        #region Paths

        /// <summary>
        /// Null segments are dropped, e.g. ("a", null, "b.txt") combines as "a" and "b.txt".
        /// Path.Combine restarts at any rooted segment.
        /// </summary>
        public string PathCombine(params string[] paths) => Path.Combine(paths.Where(p => p != null).ToArray());

        /// <summary>
        /// Every location is the data folder (see <see cref="StorageLocation"/>); an absolute path
        /// stays as it is.
        /// </summary>
        public string NativePath(StorageLocation location, string path)
            => Path.GetFullPath(Path.Combine(DataFolder, path ?? string.Empty));

        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);

        public string GetFileExtension(string path) => Path.GetExtension(path);

        #endregion

        #region Folders

        public Task EnsureFolderExistsAsync(string fullPath)
        {
            // CreateDirectory also creates missing parent folders and does nothing when the folder
            // exists.
            Directory.CreateDirectory(fullPath);
            return Task.CompletedTask;
        }

        public Task<bool> FolderExistsAsync(StorageLocation location, string path)
            => Task.FromResult(Directory.Exists(NativePath(location, path)));

        public Task<IEnumerable<IFileInfo>> GetFilesInAsync(StorageLocation location, bool recursive, string path, string searchPattern = "", SearchMode searchMode = SearchMode.Files)
        {
            string folder = NativePath(location, path);
            // A missing folder gives an empty list rather than an exception.
            if (!Directory.Exists(folder))
            {
                return Task.FromResult(Enumerable.Empty<IFileInfo>());
            }

            // A null or empty pattern matches every name.
            string pattern = string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern;
            var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            // SearchMode.Folders lists directories and any other mode lists files; both use the
            // same pattern and depth.
            var found = searchMode == SearchMode.Folders
                ? Directory.GetDirectories(folder, pattern, option)
                : Directory.GetFiles(folder, pattern, option);

            // Ordinal sorting gives a stable, case-sensitive order, e.g. "B.log" before "a.log".
            // ToList fixes the result before it is returned.
            return Task.FromResult<IEnumerable<IFileInfo>>(found.OrderBy(f => f, StringComparer.Ordinal).Select(f => new LocalFileInfo(f)).ToList());
        }

        #endregion

        #region Files

        public Task<bool> FileExistsAsync(string fullPath) => Task.FromResult(File.Exists(fullPath));

        public Task<bool> FileExistsAsync(StorageLocation location, string path) => FileExistsAsync(NativePath(location, path));

        public Task DeleteFileAsync(string fullPath)
        {
            if (File.Exists(fullPath))
            {
                // Deleting a missing file is not an error.
                File.Delete(fullPath);
            }

            return Task.CompletedTask;
        }

        public Task DeleteFileAsync(StorageLocation location, string path) => DeleteFileAsync(NativePath(location, path));

        public async Task WriteFileAsync(StorageLocation location, StorageMode mode, string path, string content)
        {
            string fullPath = PrepareWrite(NativePath(location, path));
            if (mode == StorageMode.Append)
            {
                // Append adds a newline after each write, so appending "x" twice gives "x",
                // newline, "x", newline. Overwrite adds none. Null content is written as empty.
                await File.AppendAllTextAsync(fullPath, (content ?? string.Empty) + Environment.NewLine, Encoding.UTF8);
            }
            else
            {
                await File.WriteAllTextAsync(fullPath, content ?? string.Empty, Encoding.UTF8);
            }
        }

        public Task WriteFileAsync(StorageLocation location, StorageMode mode, string path, Stream content)
            => WriteFileAsync(mode, NativePath(location, path), content);

        public async Task WriteFileAsync(StorageMode mode, string fullPath, Stream content)
        {
            PrepareWrite(fullPath);
            // Create truncates any existing file. The stream is copied from its current position
            // and is not disposed here, so the caller still owns it.
            using (var file = new FileStream(fullPath, mode == StorageMode.Append ? FileMode.Append : FileMode.Create, FileAccess.Write))
            {
                await content.CopyToAsync(file);
            }
        }

        public async Task<string> TryReadTextFileAsync(StorageLocation location, string path)
        {
            try
            {
                string fullPath = NativePath(location, path);
                // Returns null for a missing file and for I/O or permission errors. Other
                // exceptions, such as an invalid path, still propagate.
                return File.Exists(fullPath) ? await File.ReadAllTextAsync(fullPath, Encoding.UTF8) : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        public async Task<byte[]> TryReadBinaryFileAsync(StorageLocation location, string path)
        {
            try
            {
                string fullPath = NativePath(location, path);
                return File.Exists(fullPath) ? await File.ReadAllBytesAsync(fullPath) : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        public async Task<Stream> CompressStreamAsync(Stream content)
        {
            var compressed = new MemoryStream();
            // leaveOpen is true, so disposing the gzip stream writes its footer but leaves the
            // MemoryStream usable.
            using (var gzip = new GZipStream(compressed, CompressionLevel.Optimal, true))
            {
                await content.CopyToAsync(gzip);
            }

            // The stream is rewound so a reader starts at the compressed data; the caller owns and
            // disposes it.
            compressed.Seek(0, SeekOrigin.Begin);
            return compressed;
        }

        #endregion

        #region Encryption

        /// <summary>
        /// The encrypted file always replaces the existing one, whatever the mode.
        /// </summary>
        public async Task WriteEncryptedFileAsync(StorageLocation location, StorageMode mode, string path, byte[] content, string password)
        {
            string fullPath = PrepareWrite(NativePath(location, path));
            await File.WriteAllBytesAsync(fullPath, FileEncryption.Encrypt(content, password));
        }

        public async Task<Stream> DecryptFileToStreamAsync(string fullPath, string password)
        {
            // The whole file is read into memory, and unlike the Try readers, a missing file
            // throws here.
            byte[] stored = await File.ReadAllBytesAsync(fullPath);
            return new MemoryStream(FileEncryption.Decrypt(stored, password));
        }

        public Task<Stream> DecryptFileToStreamAsync(StorageLocation location, string path, string password)
            => DecryptFileToStreamAsync(NativePath(location, path), password);

        #endregion

        /// <summary>
        /// Creates the folder of the file to write and returns the file's path.
        /// </summary>
        private static string PrepareWrite(string fullPath)
        {
            string folder = Path.GetDirectoryName(fullPath);
            // A bare file name has an empty folder part, and then nothing is created.
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return fullPath;
        }
    }
}
