using System.IO;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Storage.Core
{
    /// <summary>
    /// Files kept encrypted with a password.
    /// </summary>
    public interface IStorageEncryptionManager
    {
        /// <summary>
        /// Encrypts the content with the password and writes it as the file.
        /// </summary>
        Task WriteEncryptedFileAsync(StorageLocation location, StorageMode mode, string path, byte[] content, string password);

        /// <summary>
        /// Reads the file at the absolute path and returns its decrypted content, positioned at
        /// its start. A file that was not written encrypted is returned as it is.
        /// </summary>
        Task<Stream> DecryptFileToStreamAsync(string fullPath, string password);

        /// <summary>
        /// As <see cref="DecryptFileToStreamAsync(string, string)"/> for a path of a location.
        /// </summary>
        Task<Stream> DecryptFileToStreamAsync(StorageLocation location, string path, string password);
    }
}
