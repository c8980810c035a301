namespace JalvaNex.Plugins.Storage.Core
{
    /// <summary>
    /// How a write treats an existing file: Append adds to its end (a text is added as a line of
    /// its own); every other mode replaces the file with the new content, creating it and its
    /// folder when missing.
    /// </summary>
    public enum StorageMode
    {
        Write,
        Overwrite,
        CreateNew,
        Synchronous,
        Local,
        Append
    }
}
