using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Converters;
using MvvmCross.Plugin;
using JalvaNex.Plugins.Converters.Core.TextAlignment.Interfaces;
using JalvaNex.Plugins.Converters.Core.Visibility.Interfaces;

namespace JalvaNex.Plugins.Converters.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        #region Implementation of IMvxPlugin

        /// <summary>
        /// Registering the native singletons here lets the shared converters resolve them lazily on
        /// first use, before any binding runs.
        /// </summary>
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<INativeVisibility>(new NativeVisibility());
            Mvx.IoCProvider.RegisterSingleton<INativeTextAlignment>(new NativeTextAlignment());

            // The registry may not exist yet when the plugin loads, so converter registration
            // waits until it is registered.
            Mvx.IoCProvider.CallbackWhenRegistered<IMvxValueConverterRegistry>(RegisterValueConverter);
        }

        private void RegisterValueConverter()
        {
            var valueConverterRegistry = Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>();
            // Adds every value converter of this plugin (the shared converters are built into
            // their own assembly), replacing any earlier converter registered under the same name.
            valueConverterRegistry.AddOrOverwriteFrom(GetType().Assembly);
            valueConverterRegistry.AddOrOverwriteFrom(typeof(INativeVisibility).Assembly);
        }

        #endregion
    }
}
