using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Bluetooth.Core
{
    public interface IBluetoothManager
    {
        Task<bool> IsBluetoothEnabledAsync();
        Task<IEnumerable<BluetoothDevice>> GetBondedDevicesAsync();
        Task<IEnumerable<BluetoothDevice>> GetBondedPrinterDevicesAsync();
        Task ShowOSBluetoothSettingsAsync();
        /// <summary>
        /// maxNumberOfRetries counts extra attempts after the first. A null delay means 150 ms. The
        /// result is false instead of an exception on failure. Without a service UUID the Serial
        /// Port Profile is tested.
        /// </summary>
        Task<bool> TestBluetoothDeviceConnectionAsync(string macAddress, string serviceUUID = BluetoothServicesUUID.SPP, int maxNumberOfRetries = 1, TimeSpan? delayBetweenRetries = null);
    }
}
