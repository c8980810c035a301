// Stand-in for Xamarin.Essentials written for this project: the app's data folder, which the
// host sets (or the PELVIDOR_APP_DATA environment variable names).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The app's files folder. As on a phone, where it is the app data folder's "files" folder
    /// (Context.FilesDir), it defaults to "files" under the folder that the PELVIDOR_APP_DATA
    /// environment variable names, or under "AppData" in the current directory; the host may set
    /// another one.
    /// </summary>
    public static class FileSystem
    {
        public const string AppDataVariable = "PELVIDOR_APP_DATA";

        private static string _appDataDirectory;

        public static string AppDataDirectory
        {
            get
            {
                var directory = _appDataDirectory;
                if (string.IsNullOrEmpty(directory))
                {
                    var dataFolder = Environment.GetEnvironmentVariable(AppDataVariable);
                    if (string.IsNullOrEmpty(dataFolder))
                    {
                        dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "AppData");
                    }

                    directory = Path.Combine(dataFolder, "files");
                }

                Directory.CreateDirectory(directory);
                return directory;
            }
            set
            {
                _appDataDirectory = value;
            }
        }
    }
}
