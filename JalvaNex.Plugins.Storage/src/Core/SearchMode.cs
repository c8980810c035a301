namespace JalvaNex.Plugins.Storage.Core
{
    /// <summary>
    /// What a folder listing returns.
    /// </summary>
    public enum SearchMode
    {
        Files,
        Folders
    }
}
