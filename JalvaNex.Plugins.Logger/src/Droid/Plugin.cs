using JalvaNex.Plugins.Logger.Core;
using MvvmCross;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Logger.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // Built on first resolve, with the storage manager the storage plugin registers.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILogger, Core.Logger>();
        }
    }
}
