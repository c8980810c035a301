/*
 * Android implementation of the Bluetooth manager, built on the default BluetoothAdapter. Every
 * method except the connection test returns an already completed task. Bonded devices come from
 * the adapter, may be narrowed to imaging printers, and are copied into Core.BluetoothDevice
 * records. The connection test checks that a bonded device advertises the requested service,
 * cancels discovery, and opens RFCOMM sockets with retries. Errors are logged and turn into false.
 */
using Android.Bluetooth;
using Android.Content;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using JalvaNex.Plugins.Bluetooth.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Bluetooth.Droid
{
    public class BluetoothManager : IBluetoothManager
    {
        protected MvvmCross.Logging.IMvxLog Tracer => Mvx.IoCProvider.Resolve<MvvmCross.Logging.IMvxLog>();

        public Task<bool> IsBluetoothEnabledAsync()
        {
            var defaultAdapter = BluetoothAdapter.DefaultAdapter;

            if (defaultAdapter != null)
                return Task.FromResult(defaultAdapter.IsEnabled);

            return Task.FromResult(false);
        }

        public Task ShowOSBluetoothSettingsAsync()
        {
            var intent = new Intent(Android.Provider.Settings.ActionBluetoothSettings);
            // The settings screen starts from the current top activity; the task completes at
            // once, not when the user returns.
            Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(intent);
            return Task.FromResult(true);
        }

        public Task<IEnumerable<Core.BluetoothDevice>> GetBondedDevicesAsync()
        {
            var bondedDevices = GetBondedDevicesFromAdapter();
            var genericBluetoothDevices = ConvertToGenericBluetoothDevices(bondedDevices);
            return Task.FromResult(genericBluetoothDevices);
        }

        public Task<IEnumerable<Core.BluetoothDevice>> GetBondedPrinterDevicesAsync()
        {
            var bondedDevices = GetBondedDevicesFromAdapter();
            // Both checks must hold, so other imaging subclasses are dropped.
            var printerDevices = bondedDevices?.Where(d => d.BluetoothClass.MajorDeviceClass == MajorDeviceClass.Imaging && d.BluetoothClass.DeviceClass == DeviceClass.ImagingPrinter);
            var genericBluetoothDevices = ConvertToGenericBluetoothDevices(printerDevices);
            return Task.FromResult(genericBluetoothDevices);
        }

        private IEnumerable<Android.Bluetooth.BluetoothDevice> GetBondedDevicesFromAdapter()
        {
            var defaultAdapter = BluetoothAdapter.DefaultAdapter;

            // A missing or disabled adapter gives an empty sequence, so callers get an empty list
            // instead of an error.
            if (defaultAdapter == null || !defaultAdapter.IsEnabled)
                return Enumerable.Empty<Android.Bluetooth.BluetoothDevice>();

            return defaultAdapter.BondedDevices;
        }

        /// <summary>
        /// Copies each Android device's name and address into a new list, in input order, so the
        /// result no longer depends on the Android objects.
        /// </summary>
        private IEnumerable<Core.BluetoothDevice> ConvertToGenericBluetoothDevices(IEnumerable<Android.Bluetooth.BluetoothDevice> bluetoothDevices)
        {
            var genericBluetoothDevices = new List<Core.BluetoothDevice>();

            foreach (var btDev in bluetoothDevices)
            {
                var genericDev = new Core.BluetoothDevice()
                {
                    Name = btDev.Name,
                    MacAddress = btDev.Address
                };
                genericBluetoothDevices.Add(genericDev);
            }

            return genericBluetoothDevices;
        }

        /// <summary>
        /// This signature declares no default for serviceUUID, so the SPP default applies only to
        /// calls made through IBluetoothManager.
        /// </summary>
        public Task<bool> TestBluetoothDeviceConnectionAsync(string macAddress, string serviceUUID, int maxNumberOfRetries = 1, TimeSpan? delayBetweenRetries = null)
        {
            // Runs on the thread pool because socket.Connect blocks until it succeeds or fails.
            return Task.Run(async () =>
            {
                bool success = false;

                try
                {
                    BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

                    if (bluetoothAdapter == null || !bluetoothAdapter.IsEnabled)
                        return false;

                    // Only bonded devices are tested; the address must match exactly, including
                    // letter case.
                    var bluetoothDevice = bluetoothAdapter.BondedDevices.FirstOrDefault(bd => bd.Address == macAddress);
                    if (bluetoothDevice == null) return false;

                    var fetchUUidsWithSdp = bluetoothDevice.FetchUuidsWithSdp();
                    // The SDP fetch result is only logged; GetUuids below reads the UUIDs the
                    // device currently holds.
                    PluginLog.Instance.Trace($"{nameof(bluetoothDevice.FetchUuidsWithSdp)} returned: {fetchUUidsWithSdp}");

                    var uuids = bluetoothDevice.GetUuids();
                    // Both sides are lowercased before comparing, so case differences between the
                    // argument and the device's UUID strings do not matter.
                    if (!uuids.Any(a => a.Uuid?.ToString().ToLower() == serviceUUID?.ToLower())) return false;

                    // Discovery is cancelled first because an ongoing discovery slows RFCOMM
                    // connects.
                    bluetoothAdapter.CancelDiscovery();

                    // With maxNumberOfRetries = 1, a failed attempt 0 passes the filter (0 < 1),
                    // waits and retries; if attempt 1 also fails, its exception reaches the outer
                    // catch and the result is false. Zero or negative values allow a single
                    // attempt.
                    for (int attempt = 0; ; attempt++)
                    {
                        using (var socket = bluetoothDevice.CreateRfcommSocketToServiceRecord(Java.Util.UUID.FromString(serviceUUID)))
                        {
                            try
                            {
                                // A maxRetries of 0 makes each socket try exactly once, so
                                // retrying is handled by this loop with a new socket each time.
                                await ConnectSocketAsync(socket, 0, delayBetweenRetries);
                            }
                            catch (Exception) when (attempt < maxNumberOfRetries)
                            {
                                // A failed connect closes the socket, so each retry uses a new one.
                                await Task.Delay(delayBetweenRetries ?? TimeSpan.FromMilliseconds(150));
                                continue;
                            }
                            // The connection is only probed: the state is read, then the socket is
                            // closed before disposal.
                            success = socket.IsConnected;
                            socket.Close();
                        }
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including the last retry, is logged as a warning and leaves
                    // success false.
                    PluginLog.Instance.Warn(e.Message);
                }
                return success;
            });
        }

        /// <summary>
        /// Calls Connect and, on failure, waits and calls itself with retries + 1 until retries
        /// equals maxRetries, then rethrows.
        /// </summary>
        private async Task ConnectSocketAsync(BluetoothSocket socket, int maxRetries, TimeSpan? delayBetweenRetries = null, int retries = 0)
        {
            try
            {
                socket.Connect();
                // Even a successful connect waits the delay (150 ms by default) before returning.
                await Task.Delay(delayBetweenRetries ?? TimeSpan.FromMilliseconds(150));
            }
            catch (Exception)
            {
                if (retries == maxRetries)
                    throw;

                await Task.Delay(delayBetweenRetries ?? TimeSpan.FromMilliseconds(150));
                await ConnectSocketAsync(socket, maxRetries, delayBetweenRetries, ++retries);
            }
        }
    }
}
