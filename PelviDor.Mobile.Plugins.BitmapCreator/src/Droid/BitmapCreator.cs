using System;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;

namespace PelviDor.Mobile.Plugins.BitmapCreator.Droid
{
    /// <summary>
    /// Android implementation that decodes images at reduced resolution so that at least one side
    /// stays near 200 pixels, instead of loading full size.
    /// </summary>
    public class BitmapCreator : IBitmapCreator
    {
        private const int SCALEDDOWN_WIDTH = 200;
        private const int SCALEDDOWN_HEIGHT = 200;

        /// <summary>
        /// Creates the bitmap.
        /// </summary>
        /// <returns>The bitmap.</returns>
        /// <param name="stream">Data stream where the image is.</param>
        public async Task<IBitmap> CreateBitmapAsync(Stream stream)
        {
            try
            {
                if (stream == null)
                {
                    // A null stream yields a null result rather than an exception, so callers must
                    // check for null.
                    return null;
                }

                BitmapFactory.Options options = await GetBitmapOptionsOfImageAsync(stream);

                // The bounds pass consumed the stream, so it must be seekable; rewinding lets the
                // second decode start at the image header again.
                stream.Position = 0;
                Bitmap droidBitmap = await LoadScaledDownBitmapForDisplayAsync(stream, options, SCALEDDOWN_WIDTH, SCALEDDOWN_HEIGHT);

                return new DroidBitmap(droidBitmap);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a bitmap.
        /// </summary>
        /// <returns>The bitmap.</returns>
        /// <param name="imageFullPath">Image's full path, computer/phone one</param>
        public async Task<IBitmap> CreateBitmapAsync(string imageFullPath)
        {
            try
            {
                if (string.IsNullOrEmpty(imageFullPath))
                {
                    // Null or empty paths return null instead of throwing.
                    return null;
                }

                BitmapFactory.Options options = await GetBitmapOptionsOfImageAsync(imageFullPath);

                Bitmap droidBitmap = await LoadScaledDownBitmapForDisplayAsync(imageFullPath, options, SCALEDDOWN_WIDTH, SCALEDDOWN_HEIGHT);

                return new DroidBitmap(droidBitmap); ;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<BitmapFactory.Options> GetBitmapOptionsOfImageAsync(Stream stream)
        {

            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new BitmapFactory.Options { InJustDecodeBounds = true, InPurgeable = true };
            // With InJustDecodeBounds set, this call returns no bitmap and only fills OutWidth and
            // OutHeight on the options.
            await BitmapFactory.DecodeStreamAsync(stream, null, options);
            return options;
        }

        private async Task<BitmapFactory.Options> GetBitmapOptionsOfImageAsync(string imageFullPath)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            var options = new BitmapFactory.Options { InJustDecodeBounds = true };
            await BitmapFactory.DecodeFileAsync(imageFullPath, options);
            return options;
        }

        private int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float height = options.OutHeight;
            float width = options.OutWidth;
            double inSampleSize = 1D;

            // Images already within 200 by 200 on both sides keep a sample size of 1 and decode at
            // full size.
            if (height > reqHeight || width > reqWidth)
            {

                int halfHeight = (int)(height / 2);
                int halfWidth = (int)(width / 2);

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                    && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            // Always a power of two, because decoders may round other values down to one.
            return (int)inSampleSize;
        }

        public async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(Stream stream, BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            // The same options object carries the sample size from the bounds pass into the real
            // decode, so it must be the one returned by that pass.
            return await BitmapFactory.DecodeStreamAsync(stream, null, options);
        }

        public async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(string imageFullPath, BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            return await BitmapFactory.DecodeFileAsync(imageFullPath, options);
        }
    }
}
