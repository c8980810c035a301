/*
 * When MvvmCross loads the plugin, the Android BluetoothManager is registered as a lazily built
 * singleton behind IBluetoothManager.
 */
using JalvaNex.Plugins.Bluetooth.Core;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Bluetooth.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBluetoothManager, BluetoothManager>();
        }
    }
}
