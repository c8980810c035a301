/*
 * Extension helpers for SkiaSharp bitmaps: one detects blank images, the other makes a grayscale
 * copy through a color matrix.
 */
using System.Linq;

using SkiaSharp;

namespace PelviDor.Plugins.Image
{
    internal static class ExtensionMethods
    {
        /// <summary>
        /// 4x5 color matrix: the R, G and B outputs are all the same weighted sum of the input
        /// channels, and alpha is kept as is.
        /// </summary>
        private static readonly float[] _grayScaleMatrix = new float[]
        {
                    0.21f, 0.72f, 0.07f, 0f, 0f,
                    0.21f, 0.72f, 0.07f, 0f, 0f,
                    0.21f, 0.72f, 0.07f, 0f, 0f,
                    0f, 0f, 0f, 1f, 0f
        };

        /// <summary>
        /// Treats null, a missing pixel array or uniformly black or white content as empty; a
        /// bitmap with zero pixels also counts, since All is true on an empty sequence.
        /// </summary>
        public static bool CheckBitmapIsEmpty(this SKBitmap bitmap)
        {
            if (bitmap is null) return true;
            var pixels = bitmap.Pixels;
            if (pixels is null ) return true;
            
            return (pixels.All(p => p == SKColors.Black)) || (pixels.All(p => p == SKColors.White));
        }

        /// <summary>
        /// Returns a new bitmap the caller must dispose; the source is drawn through the filter at
        /// its own size and position.
        /// </summary>
        public static SKBitmap ToGrayscale(this SKBitmap bitmap)
        {
            var height = bitmap.Height;
            var grayscaleBitmap = new SKBitmap(bitmap.Width, height, isOpaque: false);
            using (var canvas = new SKCanvas(grayscaleBitmap))
            using (var paint = new SKPaint())
            using (var colorFilter = SKColorFilter.CreateColorMatrix(_grayScaleMatrix))
            {
                paint.ColorFilter = colorFilter;
                canvas.DrawBitmap(bitmap, 0, 0, paint);
            }

            return grayscaleBitmap;
        }
    }
}
