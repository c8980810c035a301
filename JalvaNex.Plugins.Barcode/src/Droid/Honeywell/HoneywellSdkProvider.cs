/*
 * Drives a Honeywell AIDC barcode reader through the ScannerProvider contract. Every public
 * operation first awaits EnsureSdkManagerIsInitializedAsync, which creates and opens a single
 * BarcodeReader and subscribes BarcodeDataReady, then switches the software trigger or the
 * reader's enabled state. Decoded data arrives in BarcodeDataReady, is mapped to the plugin's
 * symbology enum and is passed to Listener.OnScanResultAsync. The methods share two flags.
 * ContinuousMode makes each read queue another trigger on the Android main looper after
 * DelayBetweenScans. _triggerStateOn decides whether ToggleScanAsync starts or cancels a scan.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Honeywell.AIDC.CrossPlatform;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using Symbology = JalvaNex.Plugins.Barcode.Common.SymbologyEnum;
using Timer = System.Timers.Timer;

namespace JalvaNex.Plugins.Barcode.Droid.Honeywell
{
    public class HoneywellSdkProvider : ScannerProvider
    {
        #region Constants
        private const string HoneyWellManufacturerCommonName = "honeywell";
        private const string FoxconnManufacturerCommonName = "foxconn";
        private const string CNModelCommonName = "cn";
        #endregion //constants

        #region Member Variables
        /// <summary>
        /// Created on first use by EnsureSdkManagerIsInitializedAsync; null until then and again
        /// after finalization.
        /// </summary>
        global::Honeywell.AIDC.CrossPlatform.BarcodeReader _barcodeReader;
        /// <summary>
        /// Created together with the reader, with its interval taken from BarcodeTimeout; its
        /// Elapsed event is wired to OnTimedEvent, which cancels the scan.
        /// </summary>
        Timer _timer;
        #endregion Member Variables

        #region Public Properties
        public override ScannerFeaturesEnum Features =>
            ScannerFeaturesEnum.SoftTrigger | ScannerFeaturesEnum.PassiveScan | ScannerFeaturesEnum.ContinuousScan;

        public override ScannerSourceEnum Source => ScannerSourceEnum.Scanner;

        /// <summary>
        /// True while ScanAsync or ScanContinuouslyAsync has switched the software trigger on.
        /// ToggleScanAsync reads it to choose between cancelling and scanning. A completed single
        /// read resets it.
        /// </summary>
        private bool _triggerStateOn = false;

        /// <summary>
        /// Wait before the next trigger in continuous mode. It is one second unless
        /// ScanContinuouslyAsync or ToggleScanAsync supplies another value.
        /// </summary>
        public TimeSpan DelayBetweenScans { get; private set; } = new TimeSpan(0, 0, 1);

        /// <summary>
        /// Given in seconds and exposed as a provider configuration value. It is read only when the
        /// timer is created, so a later change leaves an existing timer's interval as it was.
        /// </summary>
        [ScannerProviderConfiguration]
        public int BarcodeTimeout { get; private set; } = 15;
        #endregion Public Properties

        #region Private Properties
        protected JalvaNex.Plugins.Notification.INotificationService NotificationManager
        {
            // Resolved from the MvvmCross IoC container on first access and cached in
            // _notificationManager after that.
            get => _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<JalvaNex.Plugins.Notification.INotificationService>());
        }
        #endregion Private Properties
        #region Description

        private JalvaNex.Plugins.Notification.INotificationService _notificationManager;

        private string _description = "Honeywell Provider";

        public override string Description
        {
            get => _description;
            set => _description = value;
        }



        #endregion description

        #region Constructor
        public HoneywellSdkProvider()
        {

        }

        /// <summary>
        /// Detaches the data handler before disposing the reader, then stops and disposes the
        /// timer. Each step is skipped if that object was never created.
        /// </summary>
        ~HoneywellSdkProvider()
        {
            if (_barcodeReader != null)
            {
                _barcodeReader.BarcodeDataReady -= BarcodeDataReady;
                _barcodeReader.Dispose();
                _barcodeReader = null;
            }
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
                _timer = null;
            }
        }
        #endregion //constructor

        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            // Holds seven lower-case manufacturer and model pairs, one of them listed under the
            // Foxconn name.
            var deviceList = new List<ScannerDeviceInfo>();

            // Honewell CT50 / Glory50 devices are running on Android Lollipop (API 21)
            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = HoneyWellManufacturerCommonName,
                Model = "d75e"
            });
            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = HoneyWellManufacturerCommonName,
                Model = "ct50"
            });

            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = FoxconnManufacturerCommonName,
                Model = "d75e"
            });
            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = HoneyWellManufacturerCommonName,
                Model = "glory50"
            });

            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = HoneyWellManufacturerCommonName,
                Model = "scanpal eda50"
            });
            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = HoneyWellManufacturerCommonName,
                Model = "eda50"
            });
            deviceList.Add(new ScannerDeviceInfo()
            {
                Manufacturer = HoneyWellManufacturerCommonName,
                Model = "eda70-3"
            });           
            return deviceList;
        }

        public override Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            // The comparison ignores case through ToLower. A manufacturer equal to honeywell is
            // accepted whatever the model. A manufacturer starting with foxconn also needs a model
            // starting with cn, so Foxconn with CN51 returns true, while Foxconn with D75E falls
            // through to the base check.
            if (manufacturer.ToLower() == HoneyWellManufacturerCommonName)
                return Task.FromResult(true);
            else if (manufacturer.ToLower().StartsWith(FoxconnManufacturerCommonName) && model.ToLower().StartsWith(CNModelCommonName))
                return Task.FromResult(true);
            else
                return base.IsSupportedDeviceAsync(manufacturer, model);
        }

        public override async Task CancelScanAsync()
        {
            await EnsureSdkManagerIsInitializedAsync();
            // Clearing ContinuousMode before releasing the trigger makes a pending delayed rescan
            // in BarcodeDataReady skip its ScanAsync call.
            ContinuousMode = false;
            _triggerStateOn = false;
            await _barcodeReader.SoftwareTriggerAsync(false);
        }

        public override async Task DisableAsync()
        {
            // The reader is opened even when disabling, so calling this before any other operation
            // still creates it.
            await EnsureSdkManagerIsInitializedAsync();
            _triggerStateOn = false;
            await _barcodeReader.EnableAsync(false);
            await base.DisableAsync();
        }

        public override async Task EnableAsync()
        {
            await EnsureSdkManagerIsInitializedAsync();
            // Enabling always starts in single-scan mode with the trigger off. The listener is
            // notified only after both the reader and the base class are enabled, and an exception
            // from either one propagates without a notification.
            ContinuousMode = false;
            _triggerStateOn = false;
            await _barcodeReader.EnableAsync(true);
            await base.EnableAsync();
            await Listener.OnScannerEnabledAsync(this);
        }

        public override async Task ScanAsync()
        {
            await EnsureSdkManagerIsInitializedAsync();
            // The flag is set before the trigger call, so a ToggleScanAsync issued while the
            // trigger request is pending cancels instead of starting again.
            _triggerStateOn = true;
            await _barcodeReader.SoftwareTriggerAsync(true);
        }

        /// <summary>
        /// This method calls EnsureSdkManagerIsInitializedAsync first, so the reader is opened if
        /// needed. The delayBetweenScans argument is stored in DelayBetweenScans, which sets the
        /// rescan delay.
        /// </summary>
        public override async Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            await EnsureSdkManagerIsInitializedAsync();
            DelayBetweenScans = delayBetweenScans;
            ContinuousMode = true;
            _triggerStateOn = true;
            await _barcodeReader.SoftwareTriggerAsync(true);
        }

        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans)
        {
            // A null delay keeps the current DelayBetweenScans. The stored value only matters once
            // continuous mode re-triggers, because this method itself calls ScanAsync for a single
            // scan.
            if (delayBetweenScans != null)
            {
                DelayBetweenScans = delayBetweenScans ?? new TimeSpan(0, 0, 1);
            }
            if (_triggerStateOn)
            {
                return CancelScanAsync();
            }
            else
            {
                return ScanAsync();
            }
        }

        #region Helper methods
        async Task EnsureSdkManagerIsInitializedAsync()
        {
            // The null check means setup runs only while no reader exists. The data handler is
            // attached only after OpenAsync completes.
            if (_barcodeReader == null)
            {
                // Create an instance of BarcodeReader.
                _barcodeReader = new global::Honeywell.AIDC.CrossPlatform.BarcodeReader();

                //trigger the reader
                await _barcodeReader.OpenAsync();

                // Attach BarcodeDataReady event handler
                _barcodeReader.BarcodeDataReady += BarcodeDataReady;
                _timer = new Timer();
                // BarcodeTimeout is in seconds, so the default of 15 becomes an interval of 15000
                // ms.
                _timer.Interval = BarcodeTimeout * 1000;
                _timer.Elapsed += OnTimedEvent;
            }
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // Clears continuous mode and releases the software trigger through CancelScanAsync.
            // The returned task is not awaited, so this timer callback returns at once.
            CancelScanAsync();
        }
        #endregion // helper methods

        #region Honeywell event handlers
        private async void BarcodeDataReady(object sender, BarcodeDataArgs e)
        {
            var symbology = GetSymbology(e.SymbologyType);
            var barcode = e.Data;
            // EAN-13 data is replaced by the result of the ProductBarcodes helper before it is
            // reported; other symbologies are passed on as received.
            if (symbology == Symbology.EAN13)
                barcode = ProductBarcodes.Helper.CalculateEan13ChecksumDigit(barcode);
            await Listener.OnScanResultAsync(this, new ScanResult(barcode, ScannerSourceEnum.Scanner, symbology));
            // In continuous mode the next trigger is posted to the Android main looper after
            // DelayBetweenScans; for example, a 1 second delay gives 1000 ms. ContinuousMode is
            // checked again when the callback runs, so a cancel during the wait stops the chain. A
            // single scan instead clears _triggerStateOn, so the next toggle starts a new scan.
            if (ContinuousMode)
            {
                Handler handler = new Handler(Looper.MainLooper);
                handler.PostDelayed(() => {
                    if (ContinuousMode)
                        ScanAsync();
                }, (long)DelayBetweenScans.TotalMilliseconds);
            }
            else
            {
                _triggerStateOn = false;
            }
        }

        /// <summary>
        /// Compares the reader's numeric symbology code against the SDK constants in turn.
        /// MicroPdf417 is reported as PDF417 and Gs1128 as EAN128, and any code not listed returns
        /// OTHER.
        /// </summary>
        private Symbology GetSymbology(uint symbologyType)
        {
            if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Codabar)
                return Symbology.CODABAR;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Code11)
                return Symbology.CODE11;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Code128)
                return Symbology.CODE128;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Code39)
                return Symbology.CODE39;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Code93)
                return Symbology.CODE93;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.DataMatrix)
                return Symbology.DATAMATRIX;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Ean13)
                return Symbology.EAN13;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Ean8)
                return Symbology.EAN8;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Gs1128)
                return Symbology.EAN128;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Interleaved2Of5)
                return Symbology.I2OF5;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.MicroPdf417)
                return Symbology.PDF417;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Qr)
                return Symbology.QRCODE;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Standard2Of5)
                return Symbology.D2OF5;
            else if (symbologyType == global::Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Upca)
                return Symbology.UPCA;
            return Symbology.OTHER;
        }
        #endregion //Honeywell event handlers
    }

}
