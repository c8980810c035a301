/*
 * Drives a Honeywell scanner through the Honeywell AIDC SDK. On first need it creates a
 * HoneywellScannerEventsListener and passes it to AidcManager.Create, which claims a barcode
 * reader when its creation callback arrives. Every scan request goes through the private
 * ToggleBarcodeReader, which records _triggerStateOn and forwards on/off to the listener. Decoded
 * barcodes come back through OnScanResultAsync. In continuous mode that method posts a delayed
 * rearm using DelayBetweenScans and the current _triggerStateOn. DisableAsync disposes the
 * listener, and the next request creates a new one.
 */
using Com.Honeywell.Aidc;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Core.Services.Culture;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Libraries.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification;
using Android.OS;
using Android.Content;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace PelviDor.Mobile.Application.Droid.Scanner
{
    public class HoneywellSdkProvider : ScannerProvider
    {
        private string _description = "Honeywell Provider";

        /// <summary>
        /// Whether the reader was last switched on. ToggleScanAsync inverts it, and the delayed
        /// continuous rearm reuses it.
        /// </summary>
        private bool _triggerStateOn;

        /// <summary>
        /// Stays null until the first call that needs the SDK. DisableAsync disposes it and sets it
        /// back to null.
        /// </summary>
        private HoneywellScannerEventsListener _scannerManager;

        private INotificationService _notificationManager;

        /// <summary>
        /// Time between scannings
        /// </summary>
        public TimeSpan DelayBetweenScans { get; private set; } = new TimeSpan(0, 0, 1);


        /// <summary>
        /// Timeout of the barcode reader
        /// </summary>
        [ScannerProviderConfiguration()]
        public int BarcodeTimeout { get; private set; } = 15;

        /// <summary>
        /// Advertises the two settings this provider honours: DelayBetweenScans (default one
        /// second) and BarcodeTimeout (default 15, in seconds, multiplied by 1000 in the listener).
        /// </summary>
        public override ScannerFeaturesEnum Features => ScannerFeaturesEnum.DelayBetweenScans | ScannerFeaturesEnum.BarcodeTimeout;

        public override ScannerSourceEnum Source => ScannerSourceEnum.Scanner;

        protected INotificationService NotificationManager => _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());
        /// <summary>
        /// Resolved on every access, so AidcManager.Create receives whichever activity is on top at
        /// that moment.
        /// </summary>
        protected Context CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;


        public override string Description { get => _description; set => _description = value; }

        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            // Manufacturer and model values are lowercase.
            var listDevices = new List<ScannerDeviceInfo>
            {
                new ScannerDeviceInfo { Manufacturer = "honeywell", Model = "d75e" },
                new ScannerDeviceInfo { Manufacturer = "honeywell", Model = "ct50" },
                new ScannerDeviceInfo { Manufacturer = "foxconn", Model = "d75e" },
                new ScannerDeviceInfo { Manufacturer = "honeywell", Model = "glory50" },
                new ScannerDeviceInfo { Manufacturer = "honeywell", Model = "scanpal eda50" },
                new ScannerDeviceInfo { Manufacturer = "honeywell", Model = "eda50" },
            };
            return listDevices;
        }

		public override Task CancelScanAsync()
		{
			// Initializing here lets a cancel work even if EnableAsync was never called.
			EnsureSdkManagerIsInitialized();

            // This goes to the listener directly and clears _triggerStateOn so a pending rearm keeps
            // the reader off.
            _triggerStateOn = false;
            _scannerManager.ToggleBarcodeReader(false);
            return Task.FromResult(true);
		}

		public override Task DisableAsync()
		{
            // Clearing the flag first means a later rearm, if one ever runs, would request the
            // reader off.
            _triggerStateOn = false;
            if (_scannerManager != null)
            {
                _scannerManager.Dispose();
                // With the listener null, a pending delayed rearm skips its toggle, and the next
                // scan call builds a fresh listener.
                _scannerManager = null;
            }

            return Task.FromResult(true);
        }

        public override Task EnableAsync()
        {

            // Only starts SDK creation. The reader exists only after the listener's OnCreated
            // callback, and until then toggles on the listener return without effect.
            EnsureSdkManagerIsInitialized();

            return Task.FromResult(true);
        }

		public override Task ScanAsync()
		{
			// One-shot scan. OnScanResultAsync clears the flag after the first decode.
			ToggleBarcodeReader(true, false);
			return Task.FromResult(true);
		}

		public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
		{
			// Stored here so the rearm posted after each decode waits this long.
			DelayBetweenScans = delayBetweenScans;
			ToggleBarcodeReader(true, true);
			return Task.FromResult(true);
		}

		public override Task ToggleScanAsync(TimeSpan? delayBetweenScans)
		{
			if (delayBetweenScans.HasValue)
			{
				DelayBetweenScans = delayBetweenScans.Value;
			}

            // Inverts the last state. For example, with the reader on, this call turns it off.
            ToggleBarcodeReader(!_triggerStateOn, ContinuousMode);


            return Task.FromResult(true);
        }

        internal async Task OnScanResultAsync(BarcodeReadEvent readEvent)
        {
            // The result is delivered before any rearm is scheduled, so the listener's handling
            // finishes first.
            await Listener.OnScanResultAsync(this, new ScanResult(readEvent.BarcodeData, Source));

            if (this.ContinuousMode)
            {
                // Posting on the main looper runs the rearm on the UI thread after
                // DelayBetweenScans. For example, a one-second delay becomes a 1000 ms post.
                var handler = new Handler(Looper.MainLooper);

                handler.PostDelayed(() =>
                {
                    if (_scannerManager != null)
                    {
                        // Reuses the current flag, so a cancel during the delay keeps the reader
                        // off instead of turning it back on.
                        this.ToggleBarcodeReader(_triggerStateOn, true);
                    }
                }, (long)DelayBetweenScans.TotalMilliseconds);

            }
            else
            {
                // Single-shot mode stops after one decode, so the next ToggleScanAsync turns the
                // reader on again.
                _triggerStateOn = false;
            }
        }

        internal Task OnScanErrorAsync(Exception ex)
        {
            return Listener.OnScanErrorAsync(this, ex);
        }

        internal Task OnScannerEnableErrorAsync(Exception ex)
        {
            return Listener.OnScannerEnableErrorAsync(this, ex);
        }

        internal void OnScannerTriggerEvent(TriggerStateChangeEvent triggerStateEvent)
        {

            // In continuous mode, each trigger press flips scanning on or off and releases are
            // ignored. Otherwise the reader is on only while the trigger is held.
            if (this.ContinuousMode)
            {
                if (triggerStateEvent.State)
                {
                    _triggerStateOn = !_triggerStateOn;
                    ToggleBarcodeReader(_triggerStateOn, true);
                }

            }
            else
            {
                ToggleBarcodeReader(triggerStateEvent.State, ContinuousMode);
            }
        }

        private void ToggleBarcodeReader(bool on, bool isContinuousMode)
        {
            // The flag is recorded before initialization, so it holds the requested state even if
            // the reader is not yet ready.
            _triggerStateOn = on;

            EnsureSdkManagerIsInitialized();
            _scannerManager.ToggleBarcodeReader(on);
        }

        /// <summary>
        /// AidcManager.Create completes asynchronously through the listener's OnCreated, so a
        /// toggle right after creation can find no reader yet.
        /// </summary>
        private void EnsureSdkManagerIsInitialized()
        {
            if (_scannerManager == null)
            {
                _scannerManager = new HoneywellScannerEventsListener(this);
                AidcManager.Create(CurrentActivity, _scannerManager);
            }
        }
        /// <summary>
        /// Called by the listener's timeout so that a later continuous rearm passes false.
        /// </summary>
        public void SettriggerStateOff()
        {
            _triggerStateOn = false;
        }


    }
}
