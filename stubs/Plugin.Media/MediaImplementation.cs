// Stand-in for Plugin.Media written for this project: there is no camera here. Taking a photo opens
// the camera and waits until the host example presses the shutter (PressShutter(true)), which draws
// a 1280 x 960 JPEG picture and saves it under "Pictures" in the app's files folder
// (Xamarin.Essentials.FileSystem.AppDataDirectory), or backs out of it (PressShutter(false): no photo). Picking from the gallery returns the last
// photo taken, or none (the person backed out) while none was taken. Videos are not supported.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xamarin.Essentials;

namespace Plugin.Media
{
    public class MediaImplementation : IMedia
    {
        private const int PictureWidth = 1280;
        private const int PictureHeight = 960;

        private readonly object _lock = new object();

        private string _lastPhotoPath;

        private int _photoCount;

        private static TaskCompletionSource<bool> _shutter;

        /// <summary>Raised when the app opens the camera, which then waits for the shutter.</summary>
        public static event EventHandler CameraOpened;

        /// <summary>
        /// The person at the open camera takes the picture (true) or backs out (false); false when
        /// no camera is open.
        /// </summary>
        public static bool PressShutter(bool take)
        {
            var shutter = Interlocked.Exchange(ref _shutter, null);
            return shutter != null && shutter.TrySetResult(take);
        }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsTakeVideoSupported => false;

        public bool IsPickPhotoSupported => true;

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var shutter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Interlocked.Exchange(ref _shutter, shutter)?.TrySetResult(false);
            CameraOpened?.Invoke(this, EventArgs.Empty);
            if (!await shutter.Task)
            {
                return null;
            }

            var folder = Path.Combine(FileSystem.AppDataDirectory, "Pictures", options.Directory ?? string.Empty);
            var name = string.IsNullOrEmpty(options.Name)
                ? $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}.jpg"
                : options.Name;
            var path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            int photoNumber;
            lock (_lock)
            {
                photoNumber = ++_photoCount;
            }

            DrawPicture(path, photoNumber);

            lock (_lock)
            {
                _lastPhotoPath = path;
            }

            return new MediaFile(path);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            lock (_lock)
            {
                return Task.FromResult(_lastPhotoPath != null && File.Exists(_lastPhotoPath)
                    ? new MediaFile(_lastPhotoPath)
                    : null);
            }
        }

        /// <summary>
        /// A sky, a ground and a parcel whose place depends on the photo's number, so photos in a
        /// row differ.
        /// </summary>
        private static void DrawPicture(string path, int photoNumber)
        {
            using (var bitmap = new SKBitmap(PictureWidth, PictureHeight))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { IsAntialias = true })
            {
                canvas.Clear(new SKColor(135, 190, 235));

                paint.Color = new SKColor(110, 110, 110);
                canvas.DrawRect(0, PictureHeight * 2 / 3f, PictureWidth, PictureHeight / 3f, paint);

                var left = 100 + (photoNumber * 170) % (PictureWidth - 500);
                paint.Color = new SKColor(190, 140, 80);
                canvas.DrawRect(left, PictureHeight / 2f, 300, 260, paint);
                paint.Color = new SKColor(230, 200, 120);
                canvas.DrawRect(left + 130, PictureHeight / 2f, 40, 260, paint);

                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 90))
                using (var file = File.Create(path))
                {
                    data.SaveTo(file);
                }
            }
        }
    }
}
