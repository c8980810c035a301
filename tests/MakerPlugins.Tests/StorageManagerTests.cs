/*
 * Tests the local StorageManager against a fresh temporary data folder per test instance: plain
 * writes, appends, pattern listings and encrypted files. xUnit creates a new instance for each
 * test, so every test gets its own folder, and Dispose removes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using Xunit;

namespace MakerPlugins.Tests
{
    public class StorageManagerTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (no hyphens) makes the folder name unique, so tests running in
        /// parallel never share files.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "makerplugins-" + Guid.NewGuid().ToString("N"));

        private readonly IStorageManager _storage;

        public StorageManagerTests()
        {
            _storage = new StorageManager(_dataFolder);
        }

        /// <summary>
        /// The folder is deleted recursively, and only if a test actually created it.
        /// </summary>
        public void Dispose()
        {
            if (Directory.Exists(_dataFolder))
            {
                Directory.Delete(_dataFolder, true);
            }
        }

        [Fact]
        public async Task FileIsKeptInTheDataFolderAndReadBack()
        {
            // Written under one location name, read under another, as the business logic does.
            string path = _storage.PathCombine("TempExecution", "currentexecution.json");
            // Synchronous mode finishes the write before the awaited call returns, so the file can
            // be read right away.
            await _storage.WriteFileAsync(StorageLocation.Normal, StorageMode.Synchronous, path, "{\"id\":1}");

            // A file written under Normal is read back under Private, so both names resolve to the
            // same data folder. A missing file reads as null, not as an exception.
            Assert.Equal("{\"id\":1}", await _storage.TryReadTextFileAsync(StorageLocation.Private, path));
            Assert.True(File.Exists(Path.Combine(_dataFolder, "TempExecution", "currentexecution.json")));
            Assert.Null(await _storage.TryReadTextFileAsync(StorageLocation.Normal, "missing.json"));
        }

        [Fact]
        public async Task AppendedRecordsAreLinesAndListedByPattern()
        {
            await _storage.WriteFileAsync(StorageLocation.Data, StorageMode.Append, "Sync/1_a_b", "{\"r\":1}");
            await _storage.WriteFileAsync(StorageLocation.Data, StorageMode.Append, "Sync/1_a_b", "{\"r\":2}");
            // The second file starts with "12_", which lets the listing below show that the "1_*"
            // pattern does not pick it up.
            await _storage.WriteFileAsync(StorageLocation.Data, StorageMode.Write, "Sync/12_a_b", "x");

            // The listing uses Root with the "Sync" folder and still finds a file written under
            // Data, so both resolve to the same place here.
            var files = await _storage.GetFilesInAsync(StorageLocation.Root, false, "Sync", "1_*", SearchMode.Files);
            string content = await _storage.TryReadTextFileAsync(StorageLocation.Data, "Sync/1_a_b");

            Assert.Equal(new[] { "1_a_b" }, files.Select(f => f.FileName));
            // Each Append call adds one record as its own line. Empty pieces are filtered out so
            // both "\n" and "\r\n" endings pass.
            Assert.Equal(new[] { "{\"r\":1}", "{\"r\":2}" }, content.Split('\n', '\r').Where(l => l.Length > 0));
        }

        [Fact]
        public async Task EncryptedFileIsNotPlainOnDiskAndDecryptsWithItsPassword()
        {
            byte[] signature = Encoding.UTF8.GetBytes("signature bitmap");
            // The last argument is the password, and the same one is needed to decrypt.
            await _storage.WriteEncryptedFileAsync(StorageLocation.Private, StorageMode.Write, "Signatures/s.png", signature, "device-id");

            byte[] onDisk = await _storage.TryReadBinaryFileAsync(StorageLocation.Private, "Signatures/s.png");
            using (var decrypted = (MemoryStream)await _storage.DecryptFileToStreamAsync(StorageLocation.Private, "Signatures/s.png", "device-id"))
            {
                Assert.Equal(signature, decrypted.ToArray());
            }

            // The raw bytes on disk differ from the input, which shows that the content was
            // encrypted before it was written.
            Assert.NotEqual(signature, onDisk);
        }
    }
}
