/*
 * Gives the plugin a logger named "BluetoothPlugin", resolved from the MvvmCross log provider on
 * every access.
 */
using MvvmCross;
using MvvmCross.Logging;

namespace JalvaNex.Plugins.Bluetooth.Core
{
    internal static class PluginLog
    {
        internal static IMvxLog Instance => Mvx.IoCProvider.Resolve<IMvxLogProvider>()
                                            .GetLogFor("BluetoothPlugin");
    }
}
