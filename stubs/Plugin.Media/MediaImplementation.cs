// Stand-in for Plugin.Media written for this project: there is no camera here, so taking a photo
// draws a 1280 x 960 JPEG picture and saves it under "Pictures" in the app's files folder
// (Xamarin.Essentials.FileSystem.AppDataDirectory). Picking from the gallery returns the last
// photo taken, or none (the person backed out) while none was taken. Videos are not supported.
using System;
using System.IO;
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

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public bool IsTakeVideoSupported => false;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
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

            return Task.FromResult(new MediaFile(path));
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
