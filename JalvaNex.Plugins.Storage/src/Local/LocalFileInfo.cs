using JalvaNex.Plugins.Storage.Core;

namespace JalvaNex.Plugins.Storage.Local
{
    /// <summary>
    /// A file of the local file system found by <see cref="StorageManager.GetFilesInAsync"/>.
    /// </summary>
    public class LocalFileInfo : IFileInfo
    {
        public string FileName { get; }

        public string FileFullPath { get; }

        public LocalFileInfo(string fileFullPath)
        {
            FileFullPath = fileFullPath;
            FileName = System.IO.Path.GetFileName(fileFullPath);
        }
    }
}
