/*
 * Android media picker that captures or picks a photo through CrossMedia, then post-processes the
 * file on disk according to StoreCameraOptions. Each public request stores its callbacks and
 * options in _currentRequestParameters, which every helper reads, so that field must be set before
 * processing begins and a later request replaces it. Processing runs in a fixed order: read the
 * EXIF orientation, downsample and overwrite the file, rotate and overwrite it, then optionally
 * re-encode it into a MemoryStream; a thumbnail is written beside the photo when requested. Files
 * are rewritten through IStorageManager and results reach callers through the supplied callbacks.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Plugins.Media.Core.Model;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using Stream = System.IO.Stream;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Media.Droid
{
    public class MediaPicker :
        MvxAndroidTask,
        IMediaPicker
    {
        /// <summary>
        /// Fallback longest edge, in pixels, for thumbnails when neither ThumbnailMaxHeight nor
        /// ThumbnailMaxWidth is positive; it only derives a decoder sample size, so the real
        /// thumbnail size is approximate.
        /// </summary>
        private const double DEFAULT_THUMBNAIL_MAXSIZE        = 200d;
        // suffix used to change a full image filename into relative thumbnail one
        // e.g. testimage.jpg -> testimage_thumbnail.jpg
        private const string DEFAULT_THUMBNAIL_FILENAME_SUFFIX = "_thumbnail";

        /// <summary>
        /// Resolved from the MvvmCross container on every access rather than cached.
        /// </summary>
        protected IStorageManager Storage
        {
            get { return Mvx.IoCProvider.Resolve<IStorageManager>(); }
        }

        /// <summary>
        /// Callbacks and options of the latest request, read by all helpers below and replaced by
        /// each call to TakePhotoAsync or GetPictureFromLibraryAsync, so overlapping requests on
        /// the one registered instance all see the newest options.
        /// </summary>
        private RequestParameters _currentRequestParameters { get; set; }

        public bool IsCameraAvailable => CrossMedia.Current.IsCameraAvailable;
        public bool PhotosSupported => CrossMedia.Current.IsTakePhotoSupported;
        public bool VideosSupported => CrossMedia.Current.IsTakeVideoSupported;

        public Task TakePhotoAsync(Action<TakePhotoResult> onPictureAvailable, Action onCancel, Action<Exception> onError)
        {
            // Default options mean no resize, no thumbnail, quality 100, rotation applied and an
            // image stream returned.
            return TakePhotoAsync(onPictureAvailable, onCancel, onError, new StoreCameraOptions());
        }

        public async Task TakePhotoAsync(Action<TakePhotoResult> onPictureAvailable, Action onCancel, Action<Exception> onError, StoreCameraOptions options)
        {
            // Because the method is async, this exception faults the returned Task rather than
            // reaching onError.
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            // Like the null check, this faults the returned Task; onError is not called for it.
            if (!IsCameraAvailable || !PhotosSupported)
                throw new NotSupportedException("Cannot request a second picture while the first request is still pending");

            // Only the name and directory go to CrossMedia; sizing, rotation and thumbnails are
            // applied afterwards by this class.
            var cameraOptions = new StoreCameraMediaOptions
            {
                Name        = options.Name,
                Directory   = options.Directory
            };

            // A null result means the user backed out, which is reported through onCancel.
            using (var file = await CrossMedia.Current.TakePhotoAsync(cameraOptions))
            {
                // Set after capture but before processing so the helpers see these options; the
                // file is disposed only once ProcessPictureAsync has finished.
                _currentRequestParameters = new RequestParameters(onPictureAvailable, onCancel, onError, options);

                if (file != null)
                    await ProcessPictureAsync(file);
                else
                    onCancel?.Invoke();
            }
        }

        private async Task ProcessPictureAsync(MediaFile file)
        {
            // Records whether a success or error callback has been owed, so the finally block
            // falls back to OnCancel only when nothing else was reported.
            bool responseSent = false;

            try
            {
                if (file != null)
                {
                    MemoryStream thumbnailStream = null;
                    string thumbnailPath = null;

                    // Set before any work so that a failure below is reported through OnError
                    // alone, without a second OnCancel from the finally block.
                    responseSent = true;

                    // May rewrite the file in place; returns null when ReturnImageStream is false.
                    MemoryStream photoStream = await PreparePhotoAsync(file.Path);

                    if (_currentRequestParameters.Options.CreateThumbnail)
                    {
                        // Built from the already resized and rotated file, so the thumbnail
                        // inherits those changes.
                        thumbnailPath = await CreateThumbnailAsync(file.Path);
                        if (_currentRequestParameters.Options.ReturnImageStream)
                            thumbnailStream = LoadImageStream(thumbnailPath);
                    }

                    // The photo path names the same file that PreparePhotoAsync may have
                    // overwritten.
                    _currentRequestParameters.OnPictureAvailable(new TakePhotoResult(file.Path, photoStream, thumbnailPath, thumbnailStream));
                }
            }
            catch (Exception e)
            {
                // Receives failures from preparation, thumbnail creation and also from
                // OnPictureAvailable itself, since that call sits inside the try.
                _currentRequestParameters.OnError(e);
            }
            finally
            {
                // True only for a null file, which TakePhotoAsync already routes to onCancel
                // before calling here.
                if (!responseSent)
                    _currentRequestParameters.OnCancel();
            }
        }

        public Task GetPictureFromLibraryAsync(Action<string, Stream> onPictureAvailable, Action onCancel, Action<Exception> onError)
        {
            return GetPictureFromLibraryAsync(onPictureAvailable, onCancel, onError, new StoreCameraOptions());
        }

        public async Task GetPictureFromLibraryAsync(Action<string, Stream> onPictureAvailable, Action onCancel, Action<Exception> onError, StoreCameraOptions options)
        {
            // Faults the returned Task; onError is not used for it.
            if (!CrossMedia.Current.IsPickPhotoSupported)
                throw new NotSupportedException("Can't pick Pictures from Library");

            // Default pick options; the StoreCameraOptions are applied afterwards by
            // PreparePhotoAsync, not by the picker.
            var pickMediaOptions = new PickMediaOptions();

            using (var file = await CrossMedia.Current.PickPhotoAsync(pickMediaOptions))
            {
                // A null file means the user backed out; a file with a null path produces neither
                // callback.
                if (file == null)
                    onCancel?.Invoke();
                if (file != null)
                    if (file.Path != null)
                    {
                        // No success callback is stored because the result goes straight to
                        // onPictureAvailable; only the options are needed by PreparePhotoAsync.
                        // Exceptions from preparation fault the Task instead of calling onError.
                        _currentRequestParameters = new RequestParameters(null, onCancel, onError, options);

                        // Resizes and rotates the file at file.Path in place before handing it
                        // back.
                        var photoStream = await PreparePhotoAsync(file.Path);

                        onPictureAvailable(file.Path, photoStream);
                    }
            }
        }

        private async Task<MemoryStream> PreparePhotoAsync(string photoPath)
        {
            // Stays null when ReturnImageStream is false, which callers see as HasPhotoStream
            // being false.
            MemoryStream outputStream = null;

            ImageOrientationEnum orientation = ImageOrientationEnum.Normal;

            // Read before resizing because ResizeAndSavePhotoAsync re-encodes the file from
            // decoded pixels, and the rewritten JPEG no longer carries the camera's orientation
            // tag.
            if (_currentRequestParameters.Options.RotateOriginalImage)
                orientation = GetPhotoOrientation(photoPath);

            // ResizePicture is true when MaxHeight or MaxWidth is positive.
            if (_currentRequestParameters.Options.ResizePicture)
                await ResizeAndSavePhotoAsync(photoPath);

            // Runs after resizing so the rotation works on the smaller bitmap.
            if (_currentRequestParameters.Options.RotateOriginalImage)
                await RotateAndSavePhotoAsync(photoPath, orientation);

            // Re-encodes at PercentQuality into memory; the file itself is not re-encoded by this
            // step.
            if (_currentRequestParameters.Options.ReturnImageStream)
                outputStream = LoadImageStream(photoPath);

            return outputStream;
        }

        private ImageOrientationEnum GetPhotoOrientation(string photoPath)
        {
            try
            {
                // A missing or unreadable file throws here, which is logged and treated as
                // Undefined.
                var exifInterface  = new ExifInterface(photoPath);
                var orientation    = exifInterface.GetAttribute(ExifInterface.TagOrientation);

                // GetAttribute returns the tag as text or null; null or non-numeric text fails to
                // parse and yields Undefined, while a numeric value outside the named members
                // still parses and is later ignored by the rotation switch.
                if (Enum.TryParse<ImageOrientationEnum>(orientation, out var parsedOrientation))
                    return parsedOrientation;
                else
                    return ImageOrientationEnum.Undefined;
            }
            catch (Exception ex)
            {
                // Orientation failures are swallowed so the photo is still processed, just without
                // rotation.
                PluginLog.Instance.Error(ex.Message);
                return ImageOrientationEnum.Undefined;
            }
        }

        /// <summary>
        /// Rotate90, Rotate180 and Rotate270 are acted on. For every other orientation the file is left untouched.
        /// </summary>
        private async Task RotateAndSavePhotoAsync(string photoPath, ImageOrientationEnum orientation)
        {
            MemoryStream rotatedPhotoStream = null;

            try
            {
                string imgPath = photoPath;

                // InPurgeable lets decoded pixels be reclaimed under memory pressure on older
                // Android versions; newer ones ignore it.
                var options = new BitmapFactory.Options
                {
                    InPurgeable = true
                };

                using (var originalPhotoBitmap = BitmapFactory.DecodeFile(imgPath, options))
                {
                    // Rotate only if we know the current orientation
                    switch (orientation)
                    {
                        case ImageOrientationEnum.Rotate90:
                        case ImageOrientationEnum.Rotate180:
                        case ImageOrientationEnum.Rotate270:
                            using (var mtx = new Matrix())
                            {
                                // Example: Rotate270 maps to a 270-degree clockwise turn, so a W×H
                                // bitmap becomes H×W.
                                mtx.PreRotate(orientation == ImageOrientationEnum.Rotate90 ? 90 : orientation == ImageOrientationEnum.Rotate180 ? 180 : 270);
                                // Copies the full bitmap through the matrix; filter false skips
                                // smoothing, which a right-angle turn does not need.
                                using (var rotatedPhotoBitmap = Bitmap.CreateBitmap(originalPhotoBitmap, 0, 0, originalPhotoBitmap.Width, originalPhotoBitmap.Height, mtx, false))
                                {
                                    rotatedPhotoStream = new MemoryStream();
                                    // Always written as quality-100 JPEG, whatever the source
                                    // format or file extension.
                                    rotatedPhotoBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, rotatedPhotoStream);
                                    // Rewound so WriteFileAsync reads from the start.
                                    rotatedPhotoStream.Seek(0, SeekOrigin.Begin);
                                }
                            }
                            break;
                    }
                }

                // Null for every orientation other than the three rotations, which leaves the file
                // unchanged.
                if (rotatedPhotoStream != null)
                {
                    // Overwrites the original file at the same path.
                    await Storage.WriteFileAsync(StorageMode.Local, photoPath, rotatedPhotoStream);
                    rotatedPhotoStream.Dispose();
                    rotatedPhotoStream = null;
                }
            }
            catch
            {
                // Releases the stream before rethrowing to the calling request.
                rotatedPhotoStream?.Dispose();
                throw;
            }
        }

        private async Task ResizeAndSavePhotoAsync(string photoPath)
        {
            MemoryStream resizedPhotoStream = new MemoryStream();

            try
            {
                // Reads only the image bounds, not the pixels.
                int maxDimensionSize    = GetMaximumDimension(photoPath);
                int sampleSize          = 1;

                if (_currentRequestParameters.Options.ResizePicture)
                    sampleSize = (int)Math.Ceiling(maxDimensionSize / (double)_currentRequestParameters.Options.MaxDimension);

                // Reachable only when maxDimensionSize is zero or negative, as when the bounds
                // could not be read: 0 / 1000 gives 0.
                if (sampleSize < 1)
                {
                    PluginLog.Instance.Trace("Warning - sampleSize of {0} was requested - how did this happen - based on requested {1} and returned image size {2}",
                        sampleSize,
                        _currentRequestParameters.Options.MaxDimension,
                        maxDimensionSize);
                    sampleSize = 1;
                }

                // The decoder divides each side by the sample size after rounding it down to a
                // power of two, so a computed 3 decodes at half size.
                using (var resizedPhotoBitmap = LoadRescaledBitmap(photoPath, sampleSize))
                {
                    // Always JPEG at quality 100; PercentQuality applies only when the stream is
                    // loaded.
                    resizedPhotoBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, resizedPhotoStream);
                    resizedPhotoStream.Seek(0, SeekOrigin.Begin);
                }

                if (resizedPhotoStream != null)
                {
                    // Overwrites the photo in place with the downsampled version.
                    await Storage.WriteFileAsync(StorageMode.Local, photoPath, resizedPhotoStream);
                    resizedPhotoStream.Dispose();
                    resizedPhotoStream = null;
                }
            }
            catch
            {
                resizedPhotoStream?.Dispose();
                throw;
            }
        }

        private static int GetMaximumDimension(string photoPath)
        {
            // InJustDecodeBounds makes DecodeFile return null and only fill OutWidth and
            // OutHeight; the using block tolerates the null.
            var options = new BitmapFactory.Options() { InJustDecodeBounds = true };
            using (var image = BitmapFactory.DecodeFile(photoPath, options))
            {
                // Example: a 3000×4000 image gives 4000, which both sample-size calculations
                // divide by their target.
                int maxDimensionSize = Math.Max(options.OutWidth, options.OutHeight);
                return maxDimensionSize;
            }
        }

        private async Task<string> CreateThumbnailAsync(string photoPath)
        {
            MemoryStream thumbnailStream = new MemoryStream();
            string thumbnailPath   = String.Empty;

            try
            {
                int maxDimensionSize = GetMaximumDimension(photoPath);
                int sampleSize       = 1;

                // Example: a 4000-pixel image with no thumbnail limit uses the 200 default, giving
                // ceil(20.0) = 20, which the decoder rounds down to 16 for a 250-pixel longest
                // side.
                if (_currentRequestParameters.Options.ThumbnailMaxDimension > 0)
                    sampleSize = (int)Math.Ceiling(maxDimensionSize / (double)_currentRequestParameters.Options.ThumbnailMaxDimension);
                else
                    sampleSize = (int)Math.Ceiling(maxDimensionSize / DEFAULT_THUMBNAIL_MAXSIZE);

                if (sampleSize < 1)
                {
                    PluginLog.Instance.Trace("Warning - sampleSize of {0} was requested - how did this happen - based on requested {1} and returned image size {2}",
                        sampleSize,
                        _currentRequestParameters.Options.ThumbnailMaxDimension,
                        maxDimensionSize);
                    sampleSize = 1;
                }

                using (var thumbnailBitmap = LoadRescaledBitmap(photoPath, sampleSize))
                {
                    thumbnailBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, thumbnailStream);
                    thumbnailStream.Seek(0, SeekOrigin.Begin);
                }

                if (thumbnailStream != null)
                {
                    // Example: /pics/test.jpg becomes /pics/test_thumbnail.jpg; a name without a
                    // dot gets the suffix appended at the end.
                    var dotLastIndex  = photoPath.LastIndexOf('.');
                    if (dotLastIndex >= 0)
                        thumbnailPath = photoPath.Insert(dotLastIndex, DEFAULT_THUMBNAIL_FILENAME_SUFFIX);
                    else
                        thumbnailPath = photoPath + DEFAULT_THUMBNAIL_FILENAME_SUFFIX;
                    // Written beside the photo through the same storage manager.
                    await Storage.WriteFileAsync(StorageMode.Local, thumbnailPath, thumbnailStream);
                    thumbnailStream.Dispose();
                    thumbnailStream = null;
                }

                // This path becomes TakePhotoResult.ThumbnailPath and is what LoadImageStream
                // reads back.
                return thumbnailPath;
            }
            catch
            {
                thumbnailStream?.Dispose();
                throw;
            }
        }

        private Bitmap LoadRescaledBitmap(string photoPath, int sampleSize)
        {
            var options = new BitmapFactory.Options
            {
                InSampleSize = sampleSize,
                InPurgeable = true
            };

            return BitmapFactory.DecodeFile(photoPath, options);
        }

        private MemoryStream LoadImageStream(string photoPath)
        {
            // Rejects empty files before decoding; Java's File.Length also reports 0 for a file
            // that does not exist, so a missing file fails here too.
            if (!IsValidFile(photoPath))
            {
                throw new FileLoadException("The photo file is invalid. The file has 0 bytes.", photoPath);
            }

            MemoryStream returnStream = new MemoryStream();

            // Compress (again) the image to the MemoryStream to minimize memory requirements
            using (var originalPhotoBitmap = BitmapFactory.DecodeFile(photoPath))
            {
                // PercentQuality, 100 by default, controls only the returned stream, not the saved
                // file.
                originalPhotoBitmap.Compress(Bitmap.CompressFormat.Jpeg, _currentRequestParameters.Options.PercentQuality, returnStream);
            }

            // Rewound so the consumer reads from the beginning.
            returnStream.Seek(0, SeekOrigin.Begin);

            return returnStream;
        }

        private bool IsValidFile(string photoPath)
        {
            using (var file = new Java.IO.File(photoPath))
            {
                return file.Length() > 0;
            }
        }
    }

    /// <summary>
    /// One request's callbacks and options, kept in _currentRequestParameters so the processing
    /// helpers can reach them without extra parameters.
    /// </summary>
    internal class RequestParameters
    {
        public RequestParameters(Action<TakePhotoResult> onPictureAvailable, Action onCancel, Action<Exception> onError, StoreCameraOptions options)
        {
            OnPictureAvailable = onPictureAvailable;
            OnCancel = onCancel;
            OnError = onError;
            Options = options;
        }

        public Action<TakePhotoResult> OnPictureAvailable { get; private set; }
        public Action OnCancel {get; private set;}
        public Action<Exception> OnError { get; private set; }
        public StoreCameraOptions Options { get; private set; }
    }

    public enum IntentRequestCode { TakePhoto, TakeVideo, GetPictureFromLibrary, GetVideoFromLibrary }

    /// <summary>
    /// Members take ExifInterface's orientation constants, so the numeric text read from the
    /// orientation tag parses straight into this enum.
    /// </summary>
    public enum ImageOrientationEnum
    {
        Undefined = ExifInterface.OrientationUndefined,
        Normal = ExifInterface.OrientationNormal,
        Rotate90 = ExifInterface.OrientationRotate90,
        Rotate180 = ExifInterface.OrientationRotate180,
        Rotate270 = ExifInterface.OrientationRotate270,
        Transpose = ExifInterface.OrientationTranspose,
        Transverse = ExifInterface.OrientationTransverse,
    };
}
