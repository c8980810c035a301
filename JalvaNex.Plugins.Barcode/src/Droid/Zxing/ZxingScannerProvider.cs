/*
 * Connects the ZXing.Mobile camera scanner to the plugin's ScannerProvider contract on Android.
 * EnableAsync prepares the shared MobileBarcodeScanner and, if configured, a custom overlay view,
 * then reports success or failure to Listener. ScanAsync, ScanContinuouslyAsync and
 * ToggleScanAsync all run scans through InternalScanAsync, which passes results or errors to
 * Listener and sets the flags _hasOngoingScan and _lastScanErrored. Scans use the scanner created
 * by EnableAsync, and CancelScanAsync stops both the continuous loop and the camera scan in
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using MvvmCross.Platforms.Android;
using ZXing;
using ZXing.Mobile;

namespace JalvaNex.Plugins.Barcode.Droid.Zxing
{
    public class ZxingScannerProvider : ScannerProvider
    {
        private MobileBarcodeScanner _scanner;
        private bool _scannerInitialized = false;
        private bool _hasOngoingScan = false;
        /// <summary>
        /// Lower bound of 1200 ms applied to any delay passed to ScanContinuouslyAsync.
        /// </summary>
        private readonly TimeSpan _minimumContinuousDelay = new TimeSpan(0, 0, 0, 0, 1200);
        /// <summary>
        /// Replaced on every ScanContinuouslyAsync call and cancelled by CancelScanAsync to end
        /// that loop.
        /// </summary>
        private CancellationTokenSource _continuousScanCancelToken = null;
        /// <summary>
        /// Set when the most recent InternalScanAsync call threw, so the continuous loop pauses
        /// before retrying instead of spinning on a failing camera.
        /// </summary>
        private bool _lastScanErrored = false;

        public override string Description { get; set; } = "Zxing.NET";
        [ScannerProviderConfiguration] protected bool UseCustomOverlay { get; private set; } = false;
        /// <summary>
        /// int.MinValue marks "no resource given", which makes EnableAsync fall back to
        /// Resource.Layout.BarcodeView.
        /// </summary>
        [ScannerProviderConfiguration] protected int CustomOverlayResourceId { get; private set; } = int.MinValue;

        /// <summary>
        /// Resolved through the MvvmCross container on every access, so it gives whichever activity
        /// is on top at that moment.
        /// </summary>
        protected Android.App.Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public override ScannerFeaturesEnum Features => 
            ScannerFeaturesEnum.SoftTrigger | ScannerFeaturesEnum.ContinuousScan;

        public override ScannerSourceEnum Source => ScannerSourceEnum.Camera;

        /// <summary>
        /// The token is cancelled before the camera scan so that, when the cancelled scan returns,
        /// the continuous loop already sees the request and exits instead of starting another scan.
        /// </summary>
        public override Task CancelScanAsync()
        {
            if (_continuousScanCancelToken != null)
                _continuousScanCancelToken.Cancel(false);
            if (_scanner != null)
                _scanner.Cancel();

            _hasOngoingScan = false;
            return Task.FromResult(true);
        }

        public override Task DisableAsync()
        {
            return base.DisableAsync();
        }

        public override async Task EnableAsync()
        {
            try
            {
                // This has to be done only once on AppLoad. Doesn't matter if it
                // happens more than once, so let's keep things simple
                if (!_scannerInitialized)
                    MobileBarcodeScanner.Initialize(CurrentActivity.Application);
                // The scanner is created once and reused by later EnableAsync calls; only the
                // overlay settings are reapplied.
                if (_scanner == null)
                    _scanner = new MobileBarcodeScanner();
                _scanner.UseCustomOverlay = this.UseCustomOverlay;
                if (UseCustomOverlay)
                {
                    // With UseCustomOverlay true and no id configured, the layout inflated is
                    // Resource.Layout.BarcodeView; any other configured id is used as given.
                    int customOverlayResource = (CustomOverlayResourceId != int.MinValue) ? CustomOverlayResourceId : Resource.Layout.BarcodeView;
                    Android.Views.View zxingOverlay = Android.Views.LayoutInflater.FromContext(CurrentActivity)
                        .Inflate(customOverlayResource, null);
                    _scanner.CustomOverlay = zxingOverlay;
                }
                // Listener is told the scanner is enabled only after the base call succeeds; an
                // exception from either step, or from the inflation above, goes to
                // OnScannerEnableErrorAsync.
                await base.EnableAsync();
                await this.Listener.OnScannerEnabledAsync(this);
            }
            catch (Exception ex)
            {
                await Listener.OnScannerEnableErrorAsync(this, ex, "");
            }
        }

        public override Task ScanAsync()
        {
            return InternalScanAsync();
        }

        /// <summary>
        /// The do-while loop always performs at least one scan. Example: a 500 ms delay is raised
        /// to 1200 ms, so after each successful or failed scan the loop waits 1.2 s before scanning
        /// again.
        /// </summary>
        public override async Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            // Use default delay between continuous scans if delayBetweenScans is lower
            if (delayBetweenScans < _minimumContinuousDelay)
                delayBetweenScans = _minimumContinuousDelay;
            // Prepare the CancellationTokenSource
            _continuousScanCancelToken = new System.Threading.CancellationTokenSource();

            // Perform continuous scanning
            do
            {
                // Perform scanning
                bool success = await InternalScanAsync();

                // An empty or cancelled scan restarts right away with no pause; a scan that
                // raised an error waits the delay before retrying.
                if (success || _lastScanErrored)
                {
                    // If a scan is succesful, delay for the specified amount of time before
                    // the next one. If no scan was found, do not wait for next scan
                    await Task.Delay(delayBetweenScans);
                }
            }
            while (!_continuousScanCancelToken.IsCancellationRequested);
        }

        /// <summary>
        /// A null delay becomes TimeSpan.Zero, which ScanContinuouslyAsync then raises to the 1200
        /// ms minimum.
        /// </summary>
        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans)
        {
            if (_hasOngoingScan)
            {
                // Cancel a running scan
                return this.CancelScanAsync();
            }
            else
            {
                // Start a new scan
                if (this.ContinuousMode)
                    return this.ScanContinuouslyAsync(delayBetweenScans.GetValueOrDefault());
                else
                    return this.ScanAsync();
            }
        }

        /// <summary>
        /// Returns true only when a non-blank barcode was delivered to Listener; a null or blank
        /// result and an exception all return false, and the finally block clears _hasOngoingScan
        /// in every case.
        /// </summary>
        private async Task<bool> InternalScanAsync()
        {
            try
            {
                _hasOngoingScan = true;
                _lastScanErrored = false;
                var configs = new MobileBarcodeScanningOptions();
                // Options are rebuilt for each scan, so the resolution choice is made again every
                // time.
                configs.CameraResolutionSelector = this.OnCameraResolutionSelector;

                // Perform scan
                var result = await _scanner.Scan(configs);
                // A result whose text is empty or only whitespace counts as no scan and is not
                // reported.
                if (result != null && !string.IsNullOrWhiteSpace(result.Text))
                {
                    // If the scanning was succesfull notify the listener
                    await this.Listener.OnScanResultAsync(this, new ScanResult(result.Text, this.Source, this.GetSymbology(result.BarcodeFormat)));
                    return true;
                }
            }
            catch (Exception ex)
            {
                 // The error flag is set before awaiting the listener so the caller's loop sees it
                 // even if the listener call is slow.
                 _lastScanErrored = true;
                 await this.Listener.OnScanErrorAsync(this, ex, "");
            }
            finally
            {
                _hasOngoingScan = false;
            }

            return false;
        }

        /// <summary>
        /// Picks the widest resolution the camera offers; on an empty list FirstOrDefault yields
        /// null.
        /// </summary>
        private CameraResolution OnCameraResolutionSelector(List<CameraResolution> availableResolutions)
        {
            return availableResolutions.OrderByDescending(r => r.Width).FirstOrDefault();
        }
        
        /// <summary>
        /// Translates ZXing formats into the plugin's symbology values; any format not listed, such
        /// as UPC_A, is reported as OTHER.
        /// </summary>
        private SymbologyEnum GetSymbology(BarcodeFormat barcodeFormat)
        {
            switch (barcodeFormat)
            {
                case BarcodeFormat.CODABAR:
                    return SymbologyEnum.CODABAR;
                case BarcodeFormat.CODE_39:
                    return SymbologyEnum.CODE39;
                case BarcodeFormat.CODE_93:
                    return SymbologyEnum.CODE93;
                case BarcodeFormat.CODE_128:
                    return SymbologyEnum.CODE128;
                case BarcodeFormat.DATA_MATRIX:
                    return SymbologyEnum.DATAMATRIX;
                case BarcodeFormat.EAN_8:
                    return SymbologyEnum.EAN8;
                case BarcodeFormat.EAN_13:
                    return SymbologyEnum.EAN13;
                case BarcodeFormat.PDF_417:
                    return SymbologyEnum.PDF417;
                case BarcodeFormat.QR_CODE:
                    return SymbologyEnum.QRCODE;
                case BarcodeFormat.RSS_14:
                    return SymbologyEnum.RSS14;
                case BarcodeFormat.RSS_EXPANDED:
                    return SymbologyEnum.RSSEXP;
                default:
                    return SymbologyEnum.OTHER;
            }
        }
    }
}
