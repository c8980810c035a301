/*
 * Holds the service UUID that connection tests use by default.
 */
namespace JalvaNex.Plugins.Bluetooth.Core
{
    public static class BluetoothServicesUUID
    {
        public const string SPP = "00001101-0000-1000-8000-00805F9B34FB";
    }
}
