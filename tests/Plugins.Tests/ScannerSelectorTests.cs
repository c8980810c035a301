/*
 * Checks how the barcode plugin picks a scanner provider from the device's manufacturer and model,
 * and how the barcode reader passes the scan mode on to that provider. Every test calls
 * SelectForAsync, which empties the MvvmCross container, registers a fake device and a
 * notification service, and loads the barcode plugin with a configuration listing the given
 * provider types. It then resolves IScannerSelector. The provider doubles keep the delay of their
 * last toggle, so a test can see what the reader asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The "Mvx" collection keeps these tests from running alongside other classes that clear and
    /// rebuild the same process-wide container.
    /// </summary>
    [Collection("Mvx")]
    public class ScannerSelectorTests
    {
        /// <summary>
        /// The manufacturer and model are settable so each selection can run as if on a different
        /// device, while every other member returns a fixed value.
        /// </summary>
        private class TestDevice : IDevice
        {
            public string DeviceId => "test";
            public string DeviceManufacturer { get; set; }
            public string DeviceModel { get; set; }
            public string OSVersion => "29";
            public string OSArchitecture => "x86_64";
            public BatteryLevelEnum BatteryLevel => default(BatteryLevelEnum);
            public int TimeZoneBias => 0;
            public Task<long?> GetAvailableVirtualMemoryAsync() => Task.FromResult<long?>(null);
            public void PlaySound(SoundTypeEnum soundType) { }
        }

        /// <summary>
        /// Every provider double derives from this class, so a selected provider can always be cast
        /// to it to read LastToggleDelay.
        /// </summary>
        public abstract class TestProvider : ScannerProvider
        {
            public override string Description { get; set; }
            /// <summary>
            /// Starts at TimeSpan.MaxValue rather than null, so a null read after a toggle shows
            /// that the toggle passed null and not that it never ran.
            /// </summary>
            public TimeSpan? LastToggleDelay { get; private set; } = TimeSpan.MaxValue;
            public override Task ToggleScanAsync(TimeSpan? delayBetweenScans) { LastToggleDelay = delayBetweenScans; return Task.CompletedTask; }
            public override Task ScanAsync() => Task.CompletedTask;
            public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans) => Task.CompletedTask;
            public override Task CancelScanAsync() => Task.CompletedTask;
        }

        /// <summary>Built-in scanner of one rugged handheld only.</summary>
        public class HandheldScanner : TestProvider
        {
            public override ScannerSourceEnum Source => ScannerSourceEnum.Scanner;
            public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.SoftTrigger;
            /// <summary>
            /// The only provider with a known device list, so the selector can match it against the
            /// fake device's manufacturer and model.
            /// </summary>
            public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices() =>
                new[] { new ScannerDeviceInfo { Manufacturer = "Honeywell", Model = "CT40" } };
        }

        /// <summary>
        /// Declares no supported devices and serves in the tests as the choice on a device that no
        /// built-in scanner matches.
        /// </summary>
        public class CameraScanner : TestProvider
        {
            public override ScannerSourceEnum Source => ScannerSourceEnum.Camera;
            public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.SoftTrigger;
        }

        public class BluetoothScanner : TestProvider
        {
            public override ScannerSourceEnum Source => ScannerSourceEnum.BluetoothSPP;
            public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.SoftTrigger;
        }

        /// <summary>
        /// Clearing the singletons and reinitializing the IoC provider first means each call starts
        /// from an empty container, so registrations and the selector from an earlier call never
        /// carry over.
        /// </summary>
        private static async Task<ScannerProvider> SelectForAsync(string manufacturer, string model, params Type[] providers)
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            Mvx.IoCProvider.RegisterSingleton<IDevice>(new TestDevice { DeviceManufacturer = manufacturer, DeviceModel = model });
            Mvx.IoCProvider.RegisterSingleton<INotificationService>(new NotificationService());

            // The factory ignores the plugin type it is given and always returns a configuration
            // holding exactly the provider types passed in, in their order.
            var pluginManager = new MvxPluginManager(type => new BarcodePluginConfiguration(providers));
            pluginManager.EnsurePluginLoaded<JalvaNex.Plugins.Barcode.Plugin>();

            // Can return null when none of the configured providers fits the device, as the last
            // assertion below expects.
            return await Mvx.IoCProvider.Resolve<IScannerSelector>().SelectProviderForScanAsync();
        }

        [Fact]
        public async Task Built_in_scanner_is_chosen_on_its_own_device_model_and_camera_elsewhere()
        {
            // The manufacturer and model differ in case from the handheld's known device but still
            // select it, even though the camera is listed first.
            Assert.IsType<HandheldScanner>(await SelectForAsync("HONEYWELL", "ct40", typeof(CameraScanner), typeof(HandheldScanner)));
            // On a device that is not in the handheld's list, the handheld is passed over and the
            // camera is chosen.
            Assert.IsType<CameraScanner>(await SelectForAsync("Samsung", "SM-A515F", typeof(CameraScanner), typeof(HandheldScanner)));
            // With no camera configured, the Bluetooth provider is chosen on the unmatched device.
            Assert.IsType<BluetoothScanner>(await SelectForAsync("Samsung", "SM-A515F", typeof(HandheldScanner), typeof(BluetoothScanner)));
            // With only the handheld configured on a device it does not support, no provider is
            // selected.
            Assert.Null(await SelectForAsync("Samsung", "SM-A515F", typeof(HandheldScanner)));
        }

        [Fact]
        public async Task Toggle_asks_for_continuous_scanning_only_in_continuous_mode()
        {
            var provider = (TestProvider)await SelectForAsync("Samsung", "SM-A515F", typeof(CameraScanner));
            var reader = Mvx.IoCProvider.Resolve<IBarcodeReader>();

            // Single mode passes a null delay down to ToggleScanAsync.
            await reader.ToggleAsync(false, null, "DEFAULT");
            Assert.Null(provider.LastToggleDelay);

            // In continuous mode with no delay given, the provider receives a delay of 1000 ms
            // between scans.
            await reader.ToggleAsync(true, null, "DEFAULT");
            Assert.Equal(TimeSpan.FromMilliseconds(1000), provider.LastToggleDelay);
        }
    }
}
