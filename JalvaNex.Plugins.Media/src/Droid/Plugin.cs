/*
 * Registers one lazily built MediaPicker as IMediaPicker when MvvmCross loads the plugin, so all
 * consumers share its request state.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using JalvaNex.Plugins.Media.Core;


namespace JalvaNex.Plugins.Media.Droid
{
    [MvxPlugin]
    public class Plugin
        : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMediaPicker, MediaPicker>();
        }
    }
}
