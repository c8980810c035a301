namespace JalvaNex.Plugins.Storage.Core
{
    /// <summary>
    /// The folder a relative path is taken from. The app keeps all its files in its data folder,
    /// and the callers mix the names for the same files (folders made under Root are written under
    /// Private and read under Normal or Data), so every location is the app's data folder. An
    /// absolute path is used as it is whatever the location.
    /// </summary>
    public enum StorageLocation
    {
        Root,
        Normal,
        Private,
        PrivateUnencrypted,
        Data,
        AppData,
        Local,
        MyDocuments,
        Folder,
        Cache,
        Temporals,
        TempFolder,
        External,
        GeneratedUploadPath
    }
}
