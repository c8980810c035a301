/*
 * MvvmCross plugin whose Load registers DateManager as a lazily created IoC singleton for
 * IDateManager, so every resolve gets one instance.
 */
using PelviDor.Mobile.Plugins.Date.MvvmCross;using PelviDor.Mobile.Plugins.Date.MvvmCross.Droid;using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace PelviDor.Plugins.Date.Platforms.Android
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDateManager,DateManager>();
        }
    }
}
