// Stand-in for FFImageLoading written for this project: a load downloads (or reads) the image,
// decodes it and puts it into the image view.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Widget;

namespace FFImageLoading
{
    public class ImageService
    {
        static readonly HttpClient _http = new HttpClient();

        public static ImageService Instance { get; } = new ImageService();

        /// <summary>
        /// Every load downloads or reads the bytes again here, because this class has none of the
        /// memory and disk caching that FFImageLoading keeps.
        /// </summary>
        public Work.TaskParameter LoadUrl(string url) => new Work.TaskParameter(() => _http.GetByteArrayAsync(url));

        public Work.TaskParameter LoadFile(string filepath) => new Work.TaskParameter(() => File.ReadAllBytesAsync(filepath));

        public Work.TaskParameter LoadStream(Func<System.Threading.CancellationToken, Task<Stream>> stream) => new Work.TaskParameter(async () =>
        {
            // The stream function always receives CancellationToken.None, so it is never
            // cancelled.
            using (var source = await stream(System.Threading.CancellationToken.None))
            using (var memory = new MemoryStream())
            {
                await source.CopyToAsync(memory);
                return memory.ToArray();
            }
        });
    }
}

namespace FFImageLoading.Work
{
    public class TaskParameter
    {
        readonly Func<Task<byte[]>> _load;
        int _downSampleWidth;
        int _downSampleHeight;

        internal TaskParameter(Func<Task<byte[]>> load)
        {
            _load = load;
        }

        public TaskParameter DownSample(int width = 0, int height = 0)
        {
            _downSampleWidth = width;
            _downSampleHeight = height;
            return this;
        }

        internal async Task<Bitmap> LoadBitmapAsync()
        {
            var data = await _load().ConfigureAwait(false);
            var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            if (bitmap == null)
            {
                throw new InvalidDataException("The image could not be decoded.");
            }
            if (_downSampleWidth > 0 || _downSampleHeight > 0)
            {
                var width = _downSampleWidth > 0 ? _downSampleWidth : bitmap.Width * _downSampleHeight / bitmap.Height;
                var height = _downSampleHeight > 0 ? _downSampleHeight : bitmap.Height * _downSampleWidth / bitmap.Width;
                bitmap = Bitmap.CreateScaledBitmap(bitmap, width, height, true);
            }
            return bitmap;
        }
    }
}

namespace FFImageLoading
{
    public static class TaskParameterPlatformExtensions
    {
        /// <summary>Loads the image and sets it into the view.</summary>
        public static async Task IntoAsync(this Work.TaskParameter parameters, ImageView imageView)
        {
            var bitmap = await parameters.LoadBitmapAsync();
            imageView.SetImageBitmap(bitmap);
        }

        public static void Into(this Work.TaskParameter parameters, ImageView imageView) => _ = IntoAsync(parameters, imageView);

        /// <summary>
        /// Gives the Bitmap itself, where FFImageLoading returns a drawable.
        /// </summary>
        public static Task<Bitmap> AsBitmapDrawableAsync(this Work.TaskParameter parameters) => parameters.LoadBitmapAsync();
    }
}
