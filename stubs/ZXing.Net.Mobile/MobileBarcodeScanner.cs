// Stand-in for ZXing.Net.Mobile (namespace ZXing.Mobile) written for this project: the camera
// scanner. A scan waits until the host example shows the camera a code (Deliver, or DeliverImage,
// which decodes a picture with the real ZXing.Net decoder) or the scan is cancelled.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using ZXing;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();

        public bool? TryHarder { get; set; }

        public bool? AutoRotate { get; set; }

        public bool? TryInverted { get; set; }

        public bool UseFrontCameraIfAvailable { get; set; }

        public bool DisableAutofocus { get; set; }

        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        public int InitialDelayBeforeAnalyzingFrames { get; set; } = 300;

        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();
    }

    /// <summary>The camera scanner: one scan at a time, answered by the host example.</summary>
    public class MobileBarcodeScanner
    {
        static readonly object _lock = new object();
        static TaskCompletionSource<Result> _pending;
        static MobileBarcodeScanningOptions _pendingOptions;

        /// <summary>The camera's resolutions offered to CameraResolutionSelector.</summary>
        public static List<CameraResolution> AvailableResolutions { get; } = new List<CameraResolution>
        {
            new CameraResolution { Width = 640, Height = 480 },
            new CameraResolution { Width = 1280, Height = 720 },
            new CameraResolution { Width = 1920, Height = 1080 },
        };

        public static Application Application { get; private set; }

        public static void Initialize(Application application) => Application = application;

        public bool UseCustomOverlay { get; set; }

        public View CustomOverlay { get; set; }

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public string CancelButtonText { get; set; }

        public bool IsTorchOn { get; private set; }

        /// <summary>The resolution the last scan chose.</summary>
        public static CameraResolution SelectedResolution { get; private set; }

        /// <summary>True while a scan waits for a code.</summary>
        public static bool IsScanning
        {
            get
            {
                lock (_lock)
                {
                    return _pending != null;
                }
            }
        }

        public Task<Result> Scan() => Scan(MobileBarcodeScanningOptions.Default);

        public Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            options = options ?? MobileBarcodeScanningOptions.Default;
            SelectedResolution = options.CameraResolutionSelector?.Invoke(new List<CameraResolution>(AvailableResolutions));
            lock (_lock)
            {
                _pending?.TrySetResult(null);
                _pending = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
                _pendingOptions = options;
                ActivityThread.Current.Record("camera", "scanner", "waiting for a barcode");
                return _pending.Task;
            }
        }

        /// <summary>
        /// This stub ignores the context, whereas the library's Android scanner uses it to open its
        /// scanning screen; here the scan waits only for Deliver, DeliverImage or Cancel.
        /// </summary>
        public Task<Result> Scan(Context context, MobileBarcodeScanningOptions options) => Scan(options);

        public void Cancel() => Complete(null);

        /// <summary>
        /// This stub only sets the flag; the library also switches the camera torch on or off.
        /// </summary>
        public void Torch(bool on) => IsTorchOn = on;

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;

        /// <summary>
        /// The body is empty in this stub, unlike the library, which asks the camera to focus.
        /// </summary>
        public void AutoFocus()
        {
        }

        static bool Complete(Result result)
        {
            TaskCompletionSource<Result> pending;
            lock (_lock)
            {
                pending = _pending;
                _pending = null;
            }
            return pending != null && pending.TrySetResult(result);
        }

        /// <summary>The camera sees a code: the waiting scan returns it. False when no scan waits.</summary>
        public static bool Deliver(string text, BarcodeFormat format = BarcodeFormat.CODE_128)
        {
            MobileBarcodeScanningOptions options;
            lock (_lock)
            {
                options = _pendingOptions;
            }
            if (options != null && options.PossibleFormats != null && options.PossibleFormats.Count > 0 && !options.PossibleFormats.Contains(format))
            {
                return false;
            }
            return Complete(new Result(text, null, null, format));
        }

        /// <summary>The camera sees a picture: it is decoded with ZXing.Net; false when no code is found or no scan waits.</summary>
        public static bool DeliverImage(Android.Graphics.Bitmap picture)
        {
            var width = picture.Width;
            var height = picture.Height;
            var pixels = new int[width * height];
            picture.GetPixels(pixels, 0, width, 0, 0, width, height);
            var bytes = new byte[pixels.Length * 4];
            Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            // This stub always tries harder and auto-rotates, ignoring the scan's TryHarder and
            // AutoRotate options, which the library applies when they are set.
            var reader = new BarcodeReaderGeneric { AutoRotate = true };
            reader.Options.TryHarder = true;
            MobileBarcodeScanningOptions options;
            lock (_lock)
            {
                options = _pendingOptions;
            }
            if (options?.PossibleFormats != null && options.PossibleFormats.Count > 0)
            {
                reader.Options.PossibleFormats = options.PossibleFormats;
            }
            var result = reader.Decode(new RGBLuminanceSource(bytes, width, height, RGBLuminanceSource.BitmapFormat.BGRA32));
            return result != null && Complete(result);
        }
    }
}
