using JalvaNex.Plugins.Bluetooth.Core;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Android.Bluetooth;
using Java.Util;
using System.Linq;
using MvvmCross;
using MvvmCross.Logging;
using Android.Content;
using MvvmCross.Platforms.Android;
using Android.OS;
using BluetoothDevice = JalvaNex.Plugins.Bluetooth.Core.BluetoothDevice;

namespace PelviDor.Mobile.Application.Droid
{
    /// <summary>
    /// This specific plugin is required instead of the JalvaNex.Plugins.Bluetooth.
    /// 
    /// For some reason, if I create the socket and cancel the discover mode with "Termidata Printer",
    /// it will fails if multiple socket connections are made with the Termidata Printer.
    /// 
    /// Also found out that the name of the device is not consistent.
    /// </summary>
	public class ALVIVOPluginBluetooth : IBluetoothManager
	{
		/// <summary>
		/// Resolved again on every access rather than cached.
		/// </summary>
		protected IMvxLog Tracer => Mvx.IoCProvider.Resolve<IMvxLog>();

		public Task<bool> IsBluetoothEnabledAsync()
		{
			BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

			// A device without an adapter reports Bluetooth as disabled instead of throwing.
			return Task.FromResult(bluetoothAdapter?.IsEnabled ?? false);
		}

		public Task ShowOSBluetoothSettingsAsync()
		{
			// Needs a current top activity; the intent opens the system Bluetooth settings screen.
			var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
			Intent intent = new Intent("android.settings.BLUETOOTH_SETTINGS");

			activity.StartActivity(intent);

			return Task.FromResult(true);
		}

		public Task<IEnumerable<BluetoothDevice>> GetBondedDevicesAsync()
		{
			var devices = GetBondedDevicesFromAdapter();

			return Task.FromResult(ConvertToGenericBluetoothDevices(devices));
		}

		public Task<IEnumerable<BluetoothDevice>> GetBondedPrinterDevicesAsync()
		{
			IEnumerable<Android.Bluetooth.BluetoothDevice> devices = GetBondedDevicesFromAdapter();

			// Check the link below for the major and minor device codes
			// https://www.bluetooth.com/specifications/assigned-numbers/
			var printerDevices = devices?.Where(d => d.BluetoothClass.MajorDeviceClass == MajorClass.Imaging && d.BluetoothClass.DeviceClass == DeviceClass.ImagingPrinter);

			return Task.FromResult(ConvertToGenericBluetoothDevices(printerDevices));
		}

		private IEnumerable<Android.Bluetooth.BluetoothDevice> GetBondedDevicesFromAdapter()
		{
			BluetoothAdapter bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

			// Missing or disabled adapter gives an empty list, so callers never get null here.
			if (bluetoothAdapter == null || bluetoothAdapter.IsEnabled == false)
				return Enumerable.Empty<Android.Bluetooth.BluetoothDevice>();

			return bluetoothAdapter.BondedDevices;
		}

		private IEnumerable<BluetoothDevice> ConvertToGenericBluetoothDevices(IEnumerable<Android.Bluetooth.BluetoothDevice> bluetoothDevices)
		{
			var devices = new List<BluetoothDevice>();

			// Device names may be null or change between reads; the MAC address is the stable key.
			foreach (Android.Bluetooth.BluetoothDevice device in bluetoothDevices)
			{
				var comaptibleBluetoothDevice = new BluetoothDevice()
				{
					Name = device.Name,
					MacAddress = device.Address
				};

				devices.Add(comaptibleBluetoothDevice);
			}

			return devices;
		}

		/// <summary>
		/// Test the connection of the device.
		/// 
		/// A device's MAC address is read form a `BluetoothAdapter`, then the device's socket is truly tested. If the socket is connected then the test result is `Success` otherwise is `Failure`.
		/// </summary>
		/// <param name="macAddress">The MAC address related to the desired device, in the form of "xx:xx:xx:xx:xx:xx". For example: "00:11:22:33:44:55"</param>
		/// <param name="serviceUUID">The UUID provided by the <see cref="BluetoothDevice"/>. An example: "00001101-0000-1000-8000-00805f9b34fb"</param>
		/// <param name="maxNumberOfRetries">Defines the maximum number of retries. The default is `1`</param>
		/// <param name="delayBetweenRetries">Defines the delay between retries. The default value is `150 milliseconds`</param>
		/// <returns>A task with `true` for success (the device is available), and `false` if the device is not available</returns>
		public Task<bool> TestBluetoothDeviceConnectionAsync(
			string macAddress,
			string serviceUUID,
			int maxNumberOfRetries = 1,
			TimeSpan? delayBetweenRetries = null)
		{
			// Runs off the calling thread because socket connection blocks; any exception becomes
			// false.
			return Task.Run(async () =>
			{
				try
				{
					var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;

					if (bluetoothAdapter is null || bluetoothAdapter.IsEnabled == false)
						return false;

					var bluetoothDevice = bluetoothAdapter.BondedDevices.FirstOrDefault(bd => bd.Address == macAddress);

					if (bluetoothDevice is null)
						return false;

					// Starts an asynchronous SDP refresh; GetUuids below reads the cached list,
					// which may not yet include the refresh.
					bluetoothDevice.FetchUuidsWithSdp();

					// May be null if no UUIDs are cached; Any then throws and the result is false.
					var cachedUUIDs = bluetoothDevice.GetUuids();

					// Case-insensitive match; a service UUID not advertised by the device gives
					// false with no connection attempt.
					if (cachedUUIDs.Any(a => a.Uuid?.ToString().ToLower() == serviceUUID?.ToLower()))
					{
						// Discovery slows and can break RFCOMM connects, so it is cancelled first.
						bluetoothAdapter.CancelDiscovery();

						// A socket whose connect failed is closed, so every attempt uses a fresh socket.
						for (var attempt = 0; ; attempt++)
						{
							using (var socket = bluetoothDevice.CreateRfcommSocketToServiceRecord(UUID.FromString(serviceUUID)))
							{
								try
								{
									await ConnectSocketAsync(socket, 0, delayBetweenRetries);

									// Read before Close so the result reflects the connect attempt.
									var isConnected = socket.IsConnected;
									socket.Close();

									return isConnected;
								}
								catch (Exception) when (attempt < maxNumberOfRetries)
								{
								}
							}

							await Task.Delay(delayBetweenRetries ?? new TimeSpan(0, 0, 0, 0, 150));
						}
					}
				}
				catch
				{
				}

				return false;
			});
		}

		/// <summary>
		/// Total attempts are maxRetries + 1; with the defaults 1 and 150 ms, a failed connect
		/// waits 150 ms and tries once more before rethrowing.
		/// </summary>
		private async Task ConnectSocketAsync(BluetoothSocket socket, int maxRetries, TimeSpan? delayBetweenRetries = null, int retries = 0)
		{
			try
			{
				socket.Connect();

				// Also waits after a successful connect before the caller reads IsConnected.
				await Task.Delay(delayBetweenRetries ?? new TimeSpan(0, 0, 0, 0, 150));
			}
			catch (Exception)
			{
				// A negative maxRetries never equals retries, so failures would retry without end.
				if (retries == maxRetries)
				{
					throw;
				}

				await Task.Delay(delayBetweenRetries ?? new TimeSpan(0, 0, 0, 0, 150));

				await ConnectSocketAsync(socket, maxRetries, delayBetweenRetries, ++retries);
			}
		}
	}
}
