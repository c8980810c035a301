/*
 * Drives a barcode scanner that is configured through Android system settings and is triggered and
 * answered through broadcasts. ConfigureAsync writes the scan mode, delay, vibration and read time
 * into Settings.System, and EnableAsync registers a receiver on the result action. ScanAsync and
 * ScanContinuouslyAsync send the soft-trigger broadcast, while CancelScanAsync stops scanning
 * through BarCodeJni.StopScan. Result broadcasts go through the nested receiver to
 * HandleIntentAsync, which reports the barcode to the Listener and, in continuous mode, posts the
 * next trigger after DelayBetweenScans milliseconds. _triggerStateOn is shared by the trigger
 * methods, ToggleScanAsync and the result handler.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reflection;

using Android.App;
using Android.Content;
using Android.Barcode;
using Android.OS;
using Android.Provider;
using Android.Media;

using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android;

namespace JalvaNex.Plugins.Barcode.Droid.Dorrora
{
	/// <summary>
	/// Implements the IScannerProvider interface for Dorrora scan providers
	/// This Plugin gets device barcode information and provides it to the application
	/// </summary>
	public class DorroraProvider : ScannerProvider
	{
        //To setup a barcode timeout
        [ScannerProviderConfiguration]
        public int BarcodeTimeout { get; private set; } = 15;

        //Permitir añadir delay entre los escaneos
        [ScannerProviderConfiguration]
        public int DelayBetweenScans { get; set; } = 0;

        /// <summary>
        /// Written to the vibration setting as 1 when true and 0 when false.
        /// </summary>
        [ScannerProviderConfiguration]
        protected bool VibrationEnabled { get; set; }

        //Actions
        protected const string IntentFilterActionName = "com.barcode.sendBroadcast";
        /// <summary>
        /// Broadcast with no extras to start a scan; results come back under
        /// IntentFilterActionName.
        /// </summary>
        protected const string SoftTriggerDorroraScanner = "com.barcode.sendBroadcastScan";

        //Settings
        protected static string SettingsScanType = "scan_models_settings"; //0 for single scan, 1 for continuous mode
        protected static string SettingsScanContinueDelayCustomValue = "scan_continue_delay_custom_value"; //in seconds
        protected static string SettingsContinueDelay = "scan_continue_delay_settings"; //1 for 0.1s ,2 for 0.5s ,3 for 1s ,4 for 2s ,5 for 3s ,6 for 5s,and 7 for customize
        protected static string SettingsVibration = "scan_vibrate_settings"; // 0 for off, 1 for on
        /// <summary>
        /// ConfigureAsync writes 0 to both of these settings.
        /// </summary>
        protected static string SettingsLeft = "scan_settings_left";
        protected static string SettingsRight = "scan_settings_right";

        //Variables
        private ScannerBroadcastReceiver _scannerBroadcastReceiver = null;
        private IntentFilter _scannerIntentfilter = null;

        /// <summary>
        /// Prevents duplicate trigger broadcasts while a scan is active, and tells ToggleScanAsync
        /// whether to cancel or start.
        /// </summary>
        private bool _triggerStateOn = false;

        public override string Description { get; set; } = "DORRORA Provider";

        public override ScannerFeaturesEnum Features { get => ScannerFeaturesEnum.SoftTrigger | ScannerFeaturesEnum.PassiveScan | ScannerFeaturesEnum.ContinuousScan; }

        public override ScannerSourceEnum Source => ScannerSourceEnum.Scanner;
        
        /// <summary>
        /// Resolved on every access, so settings writes, registration, unregistration and
        /// broadcasts each use whichever activity is on top at that moment.
        /// </summary>
        protected Context CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            return new List<ScannerDeviceInfo> { new ScannerDeviceInfo { Manufacturer = "dorrora technology, s.l.", Model = "ic-50g" } };
        }

        public override async Task ConfigureAsync(IDictionary<string, string> configValues)
        {
            await base.ConfigureAsync(configValues);

            // These writes are outside any try block, so a failure to write a system setting
            // propagates out of ConfigureAsync.
            Settings.System.PutInt(CurrentActivity.ContentResolver, SettingsLeft, 0);
            Settings.System.PutInt(CurrentActivity.ContentResolver, SettingsRight, 0);
            Settings.System.PutInt(CurrentActivity.ContentResolver, SettingsContinueDelay, 3);
            
            // DelayBetweenScans is in milliseconds and the setting takes seconds: 500 becomes 0.5.
            var delayInSeconds = new TimeSpan(0, 0, 0, 0, DelayBetweenScans).TotalSeconds;
            Settings.System.PutFloat(CurrentActivity.ContentResolver, SettingsScanContinueDelayCustomValue, (float)delayInSeconds);

            // Convert.ToInt32 turns the flag into 1 for continuous mode and 0 for single scan.
            Settings.System.PutInt(CurrentActivity.ContentResolver, SettingsScanType, Convert.ToInt32(ContinuousMode));
            Settings.System.PutInt(CurrentActivity.ContentResolver, SettingsVibration, Convert.ToInt32(VibrationEnabled));
            // Seconds are converted to milliseconds; the default of 15 becomes 15000.
            Settings.System.PutInt(CurrentActivity.ContentResolver, "scan_readtime_settings", BarcodeTimeout * 1000);
        }

        public override Task CancelScanAsync()
        {
            BarCodeJni.StopScan(1); //1 represents an escape code for canceling ongoing scans
            // Clearing the flag lets the next ScanAsync send a trigger again.
            _triggerStateOn = false;

            return Task.FromResult<bool>(true);
        }

        public override async Task DisableAsync()
        {
            try
            {
                // The receiver is unregistered but kept, so EnableAsync re-registers the same
                // instance. Exceptions are swallowed, which also skips base.DisableAsync.
                if (_scannerBroadcastReceiver != null)
                    CurrentActivity.UnregisterReceiver(_scannerBroadcastReceiver);
                _triggerStateOn = false;
                await base.DisableAsync();
            }
            catch (Exception) { }
        }

        public override async Task EnableAsync()
        {
            try
            {
                CreateScannerBroadcastReceiver();
                // Registration happens on every enable, including when
                // CreateScannerBroadcastReceiver reused an existing receiver.
                CurrentActivity.RegisterReceiver(_scannerBroadcastReceiver, _scannerIntentfilter);

                await base.EnableAsync();
                await Listener.OnScannerEnabledAsync(this);
            }
            catch (Exception ex)
            {
                await Listener.OnScannerEnableErrorAsync(this, ex, "");
            }
        }

        public override Task ScanAsync()
        {
            // A repeated call while the trigger is already on sends nothing, but still reports
            // success.
            if(!_triggerStateOn)
                SendScannerTriggerIntent(SoftTriggerDorroraScanner);

            _triggerStateOn = true;
            return Task.FromResult<bool>(true);
        }

        protected override async Task SetConfigValueAsync(string configKey, string configValue, PropertyInfo configProperty)
        {
            // Only forwards to the base implementation, so configuration values are applied
            // exactly as the base applies them.
            await base.SetConfigValueAsync(configKey, configValue, configProperty);
        }

        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            if (!_triggerStateOn)
                SendScannerTriggerIntent(SoftTriggerDorroraScanner);

            _triggerStateOn = true;
            return Task.FromResult<bool>(true);
        }

        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans = default(TimeSpan?))
        {
            if (_triggerStateOn)
            {
                return CancelScanAsync();
            }
            else
            {
                // When no delay is passed, DelayBetweenScans in milliseconds is used, for example
                // 500 becomes a 0.5 second TimeSpan.
                if (ContinuousMode)
                    return ScanContinuouslyAsync(delayBetweenScans ?? TimeSpan.FromMilliseconds(DelayBetweenScans));
                else
                    return ScanAsync();
            }
        }

        #region Dorrora intent handlers

        //Handle the data returned by Dorrora once the scan has been completed
        internal async Task HandleIntentAsync(Intent broadcastReceiverIntent)
        {
            if (broadcastReceiverIntent.Action != IntentFilterActionName)
                    return;

            string barcode = string.Empty;
            try
            {
                // An empty or whitespace barcode returns before the Listener is called and before
                // the state handling below, so _triggerStateOn stays true.
                barcode = broadcastReceiverIntent.Extras.GetString("BARCODE");
                if (string.IsNullOrWhiteSpace(barcode))
                    return;

                // The symbology is always reported as OTHER.
                await Listener.OnScanResultAsync(this, new ScanResult(barcode, ScannerSourceEnum.Scanner, SymbologyEnum.OTHER));
            }
            catch (Exception ex)
            {
                await Listener.OnScanErrorAsync(this, ex, "");
            }

            //Check continuos mode
            if (ContinuousMode)
            {
                Handler handler = new Handler();
                // The delay is DelayBetweenScans in milliseconds, so 0 posts the next trigger
                // immediately.
                handler.PostDelayed(() => SendScannerTriggerIntent(SoftTriggerDorroraScanner), DelayBetweenScans);
            }
            else
                _triggerStateOn = false;
        }

        #endregion

        /// <summary>
        /// Only builds the receiver and filter; EnableAsync registers them. A receiver whose handle
        /// is still live is kept.
        /// </summary>
        private void CreateScannerBroadcastReceiver()
        {
            //If already instantiated, don't create again
            if (_scannerBroadcastReceiver != null && _scannerBroadcastReceiver.Handle != IntPtr.Zero)
                return;

            _scannerIntentfilter = new IntentFilter(IntentFilterActionName);
            _scannerBroadcastReceiver = new ScannerBroadcastReceiver(this);
        }

        private void SendScannerTriggerIntent(string action)
        {
            // The intent carries only the action, with no extras.
            Intent i = new Intent();
            i.SetAction(action);
            CurrentActivity.SendBroadcast(i);
        }

        /// <summary>
        /// Receives the Dorrora scanner broadcasts and forwards them to the provider
        /// </summary>
        public class ScannerBroadcastReceiver : BroadcastReceiver
        {
            private DorroraProvider _provider;

            public ScannerBroadcastReceiver(DorroraProvider provider)
            {
                if (provider == null)
                    throw new ArgumentNullException(nameof(provider));

                _provider = provider;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // The returned task is not awaited; failures inside HandleIntentAsync are reported
                // through the Listener there.
                if (_provider != null)
                    _provider.HandleIntentAsync(intent);
            }
        }
    }
}
