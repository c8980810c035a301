/*
 * Registers BitmapCreator as the lazily built singleton behind IBitmapCreator when MvvmCross loads
 * the plugin.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace PelviDor.Mobile.Plugins.BitmapCreator.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBitmapCreator, BitmapCreator>();
        }
    }
}
