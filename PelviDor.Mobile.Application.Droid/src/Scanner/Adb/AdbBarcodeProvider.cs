/*
 * Turns broadcast intents for a configurable action into barcode scan results. EnableAsync
 * registers a nested BroadcastReceiver on the current top activity, and DisableAsync unregisters
 * and disposes it. Each intent the receiver gets goes to HandleIntentAsync, which reads a source
 * name and the scanned text from its extras and reports a ScanResult, or the error, to Listener.
 * The scan, cancel and toggle methods only return a completed task, so results come only from
 * broadcasts.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Content;

using JalvaNex.Libraries.Core;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace PelviDor.Mobile.Application.Droid.Scanner.Adb
{
    public class AdbBarcodeProvider : ScannerProvider
    {
        #region Properties

        /// <summary>
        /// Extra keys read from the intent: SOURCE_TAG holds a ScannerSourceEnum member name,
        /// DATA_STRING_TAG holds the scanned text.
        /// </summary>
        private const string SOURCE_TAG = "SOURCE_TAG";
        private const string DATA_STRING_TAG = "DATA_STRING_TAG";

        private ScannerBroadcastReceiver _scannerBroadcastReceiver;
        private IntentFilter _scannerIntentfilter;
        private string _description = "Android Emulator Adb Provider";

        /// <summary>
        /// Action the intent filter matches and HandleIntentAsync checks; it is marked as provider
        /// configuration, so its default "barcodeadbprovider" can be replaced.
        /// </summary>
        [ScannerProviderConfiguration]
        protected string TestIntentFilterActionName { get; private set; } = "barcodeadbprovider";
        public override string Description { get => _description; set => _description = value; }
        public override ScannerSourceEnum Source => ScannerSourceEnum.AdbBroadcast;
        public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.ContinuousScanning;
        /// <summary>
        /// Resolved on every access, so registering and unregistering each use whatever activity is
        /// on top at that call.
        /// </summary>
        protected Context CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        private bool _hasOngoingScan = false;

        #endregion

        #region Constructor

        public AdbBarcodeProvider()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The base list plus two device identities with the model "android sdk built for x86", one
        /// with manufacturer "unknown" and one with "google".
        /// </summary>
        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices() => new List<ScannerDeviceInfo>(base.GetKnownSupportedDevices())
            {
                new ScannerDeviceInfo {Manufacturer = "unknown", Model = "android sdk built for x86"},
                new ScannerDeviceInfo {Manufacturer = "google", Model = "android sdk built for x86"}
            };

        #region Scanner Methods

        public override Task CancelScanAsync()
        {
            return Task.FromResult(true);
        }

        public override Task DisableAsync()
        {
            // Failures while unregistering are swallowed, so disabling always completes; the field
            // keeps the disposed receiver.
            try
            {
                if (_scannerBroadcastReceiver != null)
                {
                    this.CurrentActivity.UnregisterReceiver(_scannerBroadcastReceiver);
                    _scannerBroadcastReceiver.Dispose();
                }
            }
            catch (Exception)
            {
            }
            return Task.FromResult(true);
        }

        public override async Task EnableAsync()
        {
            // A failure here, including one thrown by OnScannerEnabledAsync, is reported through
            // OnScannerEnableErrorAsync instead of thrown.
            try
            {
                CreateScannerBroadcastReceiver();
                await this.Listener.OnScannerEnabledAsync(this);
            }
            catch (Exception ex)
            {
                await this.Listener.OnScannerEnableErrorAsync(this, ex);
            }
        }

        private void CreateScannerBroadcastReceiver()
        {
            // A live receiver is kept; after DisableAsync disposes it, its Handle is zero, so
            // enabling again registers a new one.
            if ((_scannerBroadcastReceiver != null) && (_scannerBroadcastReceiver.Handle != IntPtr.Zero)) return;

            _scannerIntentfilter = new IntentFilter(this.TestIntentFilterActionName);
            _scannerBroadcastReceiver = new ScannerBroadcastReceiver(this);
            this.CurrentActivity.RegisterReceiver(_scannerBroadcastReceiver, _scannerIntentfilter);
        }

        public override Task ScanAsync()
        {
            return Task.FromResult(true);
        }

        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            return Task.FromResult(true);
        }

        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans = null)
        {
            return Task.FromResult(true);
        }

        #endregion

        internal async Task HandleIntentAsync(Intent broadcastReceiverIntent)
        {
            // Intents for other actions are ignored.
            if (broadcastReceiverIntent.Action != this.TestIntentFilterActionName) return;

            var scanSource = ScannerSourceEnum.AdbBroadcast;
            var scanValue = string.Empty;
            try
            {
                var scanSourceString = broadcastReceiverIntent.GetStringExtra(SOURCE_TAG);

                // A missing source extra counts as ZiiTag, and a name that does not parse falls
                // back to AdbBroadcast; "Scanner" gives ScannerSourceEnum.Scanner.
                if (scanSourceString == null) scanSource = ScannerSourceEnum.ZiiTag;
                else if (!Enum.TryParse(scanSourceString, out scanSource)) scanSource = ScannerSourceEnum.AdbBroadcast;

                // A missing data extra gives null, which is passed on unchanged with symbology
                // OTHER.
                scanValue = broadcastReceiverIntent.GetStringExtra(DATA_STRING_TAG);

                await this.Listener.OnScanResultAsync(this, new ScanResult(scanValue, scanSource, SymbologyEnum.OTHER));
            }
            catch (Exception ex)
            {
                // Errors from reading the extras or from the listener itself are reported as scan
                // errors tagged "ScanError".
                await this.Listener.OnScanErrorAsync(this, ex, "ScanError");
            }
        }

        public override Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            return base.IsSupportedDeviceAsync(manufacturer, model);
        }

        public class ScannerBroadcastReceiver : BroadcastReceiver
        {
            private AdbBarcodeProvider _provider = null;

            public ScannerBroadcastReceiver(AdbBarcodeProvider provider)
            {
                if (provider == null) throw new ArgumentNullException(nameof(provider));
                _provider = provider;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // The task is not awaited, so OnReceive returns before the listener finishes;
                // after disposal the provider reference is null and broadcasts are dropped.
                _provider?.HandleIntentAsync(intent);
            }

            protected override void Dispose(bool disposing)
            {
                _provider = null;
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
