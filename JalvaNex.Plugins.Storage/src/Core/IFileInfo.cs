namespace JalvaNex.Plugins.Storage.Core
{
    /// <summary>
    /// A file found in a folder listing.
    /// </summary>
    public interface IFileInfo
    {
        /// <summary>
        /// The file's name with its extension, without its folder.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The file's absolute path.
        /// </summary>
        string FileFullPath { get; }
    }
}
