using Android.App;
using JalvaNex.Plugins.Storage.Core;
using JalvaNex.Plugins.Storage.Local;
using MvvmCross;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Storage.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // The app's files live in its private files folder; the manager is built on first
            // resolve, once the application context exists.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IStorageManager>(() => new StorageManager(Application.Context.FilesDir.AbsolutePath));
        }
    }
}
