using JalvaNex.Plugins.Device.Core;
using MvvmCross;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Device.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // One shared device, built on first resolve, once the application context exists.
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDevice, DroidDevice>();
        }
    }
}
