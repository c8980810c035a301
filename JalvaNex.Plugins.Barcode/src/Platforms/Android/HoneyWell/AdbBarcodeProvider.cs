/*
 * Provides a passive scanner that takes barcode data from Android broadcast intents, for test and
 * emulator use. EnableAsync registers a ScannerBroadcastReceiver on the current top activity for
 * the action named by TestIntentFilterActionName. The receiver forwards each intent to
 * HandleIntentAsync, which reads the source and data extras and reports one ScanResult to the
 * Listener. DisableAsync unregisters and disposes the receiver. Scan, cancel and toggle requests
 * complete immediately without doing anything, since data only arrives by broadcast.
 */
using Android.Content;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidApp = Android.App;

namespace JalvaNex.Plugins.Barcode.Platforms.Android.HoneyWell
{
    /// <summary>
    /// This is the embedded barcode reader available for testing
    /// </summary>
    public class AdbBarcodeProvider : ScannerProvider
    {
        #region Constants
        /// <summary>
        /// Intent extra keys: SOURCE_TAG carries a ScannerSourceEnum name and DATA_STRING_TAG
        /// carries the barcode text.
        /// </summary>
        const string SOURCE_TAG = "SOURCE_TAG";
        const string DATA_STRING_TAG = "DATA_STRING_TAG";
        #endregion //constants

        #region Member Variables
        ScannerBroadcastReceiver _scannerBroadcastReceiver;
        IntentFilter _scannerIntentfilter;
        #endregion //member variables

        #region Public Properties
        /// <summary>
        /// The intent action the receiver listens for. It is set only through provider
        /// configuration and is used both for the IntentFilter and for the check in
        /// HandleIntentAsync.
        /// </summary>
        [ScannerProviderConfiguration]
        protected string TestIntentFilterActionName { get; private set; }

        string _description;
        public override string Description
        {
            get => _description;
            set => _description = value;
        }

        public override ScannerSourceEnum Source => ScannerSourceEnum.Other;

        public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.PassiveScan;

        #endregion // public properties

        #region Private Properties

        /// <summary>
        /// Resolved from MvvmCross on every access, so registering and unregistering each use
        /// whichever activity is on top at that moment.
        /// </summary>
        protected Context CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        #endregion //private properties

        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            // Starts from the base list and adds the emulator model under both manufacturer names
            // it may report.
            var devices = new List<ScannerDeviceInfo>(base.GetKnownSupportedDevices());


            devices.Add(new ScannerDeviceInfo()
            {
                Manufacturer = "unknown",
                Model = "android sdk built for x86"
            });
            devices.Add(new ScannerDeviceInfo()
            {
                Manufacturer = "google",
                Model = "android sdk built for x86"
            });

            return devices;
        }

        /// <summary>
        /// Active scan commands have nothing to drive here, so this method and the other scan
        /// methods return an already completed task.
        /// </summary>
        public override Task CancelScanAsync()
        {
            return Task.FromResult(true);
        }

        public override async Task DisableAsync()
        {
            // Any exception, whether from the base class or from unregistering, is swallowed, so
            // disabling never fails for the caller.
            try
            {
                await base.DisableAsync();
                if (_scannerBroadcastReceiver != null)
                {
                    CurrentActivity.UnregisterReceiver(_scannerBroadcastReceiver);
                    // The disposed receiver stays in the field; CreateScannerBroadcastReceiver
                    // treats its zero Handle as no receiver.
                    _scannerBroadcastReceiver.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        public override async Task EnableAsync()
        {
            // Failures from the base class, from creating the receiver or from the listener are
            // reported through OnScannerEnableErrorAsync instead of being thrown.
            try
            {
                await base.EnableAsync();
                CreateScannerBroadcastReceiver();
                await Listener.OnScannerEnabledAsync(this);
            }
            catch (Exception ex)
            {
                await Listener.OnScannerEnableErrorAsync(this, ex);
            }
        }
        void CreateScannerBroadcastReceiver()
        {
            // Skips registration while a live receiver exists. A receiver released by Dispose has
            // a zero Handle, so enabling after DisableAsync builds a new filter and a new
            // receiver.
            if (_scannerBroadcastReceiver != null && _scannerBroadcastReceiver.Handle != IntPtr.Zero)
                return;
            _scannerIntentfilter = new IntentFilter(TestIntentFilterActionName);
            _scannerBroadcastReceiver = new ScannerBroadcastReceiver(this);
            CurrentActivity.RegisterReceiver(_scannerBroadcastReceiver, _scannerIntentfilter);
        }

        public override Task ScanAsync()
        {
            return Task.FromResult(true);
        }

        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            return Task.FromResult(true);
        }

        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans)
        {
            return Task.FromResult(true);
        }

        #region Helper methods
        /// <summary>
        /// Called by the receiver without being awaited. Errors while reading the intent are sent
        /// to the listener's OnScanErrorAsync rather than back to the receiver.
        /// </summary>
        internal async Task HandleIntentAsync(Intent broadcastReceiverIntent)
        {
            // Check against the intent filter (should not happen because we are checking the filter before registering the broadcast receiver)
            if (broadcastReceiverIntent.Action != TestIntentFilterActionName)
                return;

            // Get the Data
            ScannerSourceEnum source = ScannerSourceEnum.Other;
            string symbology = string.Empty;
            int codeLength = 0;
            string code = string.Empty;

            try
            {

                // A missing source extra gives Scanner, a parseable enum name such as Other gives
                // that value, and anything else gives Other.
                var sourceString = broadcastReceiverIntent.GetStringExtra(SOURCE_TAG);
                if (sourceString == null)
                    source = ScannerSourceEnum.Scanner;
                else if (!Enum.TryParse<ScannerSourceEnum>(sourceString, out source))
                    source = ScannerSourceEnum.Other;

                code = broadcastReceiverIntent.GetStringExtra(DATA_STRING_TAG);
                if (code != null)
                    codeLength = code.Length;

                // Symbology is always reported as OTHER, and a missing data extra is passed on as
                // a null code.
                await Listener.OnScanResultAsync(this, new Common.ScanResult(code, source, Common.SymbologyEnum.OTHER));
            }
            catch (Exception ex)
            {
                await Listener.OnScanErrorAsync(this, ex);
            }

        }
        #endregion //helper methods


        public override Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            return base.IsSupportedDeviceAsync(manufacturer, model);
        }

        #region Broadcast receiver
        public class ScannerBroadcastReceiver : BroadcastReceiver
        {
            #region Member variables
            AdbBarcodeProvider _provider;
            #endregion

            #region Constructor
            /// <summary>
            /// Initializes a new instance of the <see cref="ScannerBroadcastReceiver"/> is BroadcastReceiver Available
            /// </summary>
            /// <param name="provider">The provider instance that raised the broadcast</param>
            /// <exception cref="ArgumentNullException">The provider is required</exception>
            public ScannerBroadcastReceiver(AdbBarcodeProvider provider)
            {
                if (provider == null)
                    throw new ArgumentNullException(nameof(provider));
                _provider = provider;
            }
            #endregion //constructor

            #region Broadcast overrides
            /// <summary>
            /// Called when the <see cref="BroadcastReceiver"/> is receiving an <see cref="Intent"/> that was broadcast.
            /// </summary>
            /// <param name="context">The current app context.</param>
            /// <param name="intent">The Intent being received.</param>
            public override void OnReceive(Context context, Intent intent)
            {
                // Once Dispose has cleared _provider, late broadcasts are ignored.
                if (_provider != null)
                    _provider.HandleIntentAsync(intent);
            }

            protected override void Dispose(bool disposing)
            {
                _provider = null;
                base.Dispose(disposing);
            }
            #endregion //broadcast overrides
        }
        #endregion //broadcast receiver
    }
}
