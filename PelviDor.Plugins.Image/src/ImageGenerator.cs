/*
 * Composes a JPEG on a white canvas: an optional photo at the top, caption rows below it, and a
 * semi-transparent watermark tiled from an embedded resource. GenerateImage decodes the photo,
 * loads the embedded font and measures one caption line to size the canvas. DrawWaterMarkImage
 * then paints watermark, photo and text in that order and encodes the result. CheckStreamIsEmpty
 * decodes bytes and judges blankness only by pixel content.
 */
using SkiaSharp;
using System.IO;
using System.Linq;
using System.Reflection;


namespace PelviDor.Plugins.Image
{
    public class ImageGenerator : IImageGenerator
    {
        const string WATERMARK_FILENAME = "logoALVIVO05a.png";
        const string ROBOTO_FONT_FILENAME = "Roboto-Regular.ttf";
        const int DEFAULT_IMAGE_WIDTH = 480;
        const string RESOURCES_FULLYQUALIFIED_NAME = "PelviDor.Mobile.Plugins.Image.Resources";

        public bool CheckStreamIsEmpty(MemoryStream stream)
        {
            // A null stream or zero bytes counts as empty without decoding; undecodable bytes give
            // a null bitmap, which the extension also reports as empty.
            var content = stream?.ToArray();
            if (content is null || !content.Any()) return true;

            using (var bmp = SKBitmap.Decode(content))
            {
                return bmp.CheckBitmapIsEmpty();
            }
        }

        public MemoryStream GenerateImage(ImageInfo imageInfo)
        {
            MemoryStream finishedImage = null;
            // An absent stream becomes an empty array, which is not decoded, so there is no
            // bitmap instead of a failure on null.
            byte[] imageBytes = imageInfo.ImageStream != null ? imageInfo.ImageStream.ToArray(): new System.Collections.Generic.List<byte>().ToArray();

            using (var textPaint = new SKPaint())
            {
                using (var imageFromStream = imageBytes.Length == 0 ? null : SKBitmap.Decode(imageBytes))
                {
                    using (var fontStream = GetStream(ROBOTO_FONT_FILENAME))
                    {
                        using (var robotoFont = SKTypeface.FromStream(fontStream))
                        {
                            textPaint.Color = SKColors.Black;
                            textPaint.Style = SKPaintStyle.StrokeAndFill;
                            textPaint.Typeface = robotoFont;
                            textPaint.TextAlign = SKTextAlign.Center;
                            textPaint.IsAntialias = true;
                            textPaint.TextSize = 21;
                            // Only the height of this measured rectangle is used later, as the row
                            // height for every caption line.
                            SKRect textRect = default;
                            if (!string.IsNullOrWhiteSpace(imageInfo.OperationTitle))
                            {
                                textPaint.MeasureText($"{imageInfo.OperationTitle}", ref textRect);
                            }
                            else
                            {
                                textPaint.MeasureText($"{imageInfo.SignerName}{imageInfo.FormattedDate}{imageInfo.ServicesInfo}", ref textRect);
                            }

                            bool hasCompleteDetails = !string.IsNullOrEmpty(imageInfo.SignerName);
                            // Canvas height is the photo height plus text rows of one measured text
                            // height each: six with a signer, five without. With no photo one extra row
                            // replaces it, e.g. title height 15 gives 15 + 15*5 = 90.
                            var newHeight = (imageFromStream?.Height ?? textRect.Height) + textRect.Height * (hasCompleteDetails ? 6 : 5);
                            // Without a photo the canvas falls back to a fixed width.
                            int width = imageFromStream?.Width ?? DEFAULT_IMAGE_WIDTH;
                            finishedImage = DrawWaterMarkImage(imageInfo, hasCompleteDetails, textPaint, textRect, (int)newHeight, width, imageBytes.Length == 0 ? null : imageFromStream);
                        }
                    }
                }
            }
            return finishedImage;
        }

        /// <summary>
        /// Layers are painted in call order, so the photo covers the watermark wherever it is
        /// drawn, and the text is drawn over both.
        /// </summary>
        private MemoryStream DrawWaterMarkImage(ImageInfo imageInfo, bool hasCompleteDetails, SKPaint textPaint, SKRect textRect, int watermarkImageHeight, int watermarkImageWidth, SKBitmap mainImage = null)
        {
            using (var finalBitmap = new SKBitmap(watermarkImageWidth, watermarkImageHeight, isOpaque: false))
            {
                using (var canvas = new SKCanvas(finalBitmap))
                {
                    canvas.Clear(SKColors.White);
                    DrawWatermark(canvas, watermarkImageHeight, watermarkImageWidth);

                    DrawMainImage(canvas, mainImage, imageInfo.ConvertToGrayscale);

                    DrawText(canvas, textPaint, textRect, imageInfo, hasCompleteDetails, watermarkImageWidth, mainImage?.Height ?? 0);

                    using (var image = SKImage.FromBitmap(finalBitmap))
                    {
                        // Quality is clamped through GetImageQuality; the JPEG bytes are copied
                        // into a new MemoryStream so they outlive the disposed Skia objects.
                        using (var data = image.Encode(SKEncodedImageFormat.Jpeg, GetImageQuality(imageInfo)))
                        {
                            using (var stream = data.AsStream())
                            {
                                var mem = new byte[stream.Length];
                                stream.Read(mem, 0, mem.Length);
                                return new MemoryStream(mem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Text is centered horizontally because the paint uses center alignment. Baselines step
        /// down by whole row heights below the photo, skipping one row before the title. Example:
        /// photo height 300, row height 20, with signer gives 320, 340, 380 and 400 on a 420-high
        /// canvas; without signer, date 320, title 360 and services 380 on a 400-high canvas.
        /// </summary>
        private void DrawText(SKCanvas canvas, SKPaint textPaint, SKRect textRect, ImageInfo imageInfo, bool hasCompleteDetails, int markedImageWidth, int mainImageHeight)
        {
            var xCoordinate = markedImageWidth / 2;
            var height = (int)textRect.Height;

            if (hasCompleteDetails)
            {
                canvas.DrawText($"{imageInfo.SignerName.Trim()}", xCoordinate, mainImageHeight + height, textPaint);
            }
            canvas.DrawText($"{imageInfo.FormattedDate}", xCoordinate, mainImageHeight + height * (hasCompleteDetails ? 2 : 1), textPaint);
            canvas.DrawText($"{imageInfo.OperationTitle}", xCoordinate, mainImageHeight + height * (hasCompleteDetails ? 4 : 3), textPaint);
            canvas.DrawText($"{imageInfo.ServicesInfo}", xCoordinate, mainImageHeight + height * (hasCompleteDetails ? 5 : 4), textPaint);
        }

        /// <summary>
        /// The watermark is centered horizontally and tiled top to bottom at its own height.
        /// </summary>
        private void DrawWatermark(SKCanvas canvas, int watermarkImageHeight, int markedImageWidth)
        {
            var filter = SKColors.White.WithAlpha(0);
            using (var watermark = GetStream(WATERMARK_FILENAME))
            {
                using (var watermarkBmp = SKBitmap.Decode(watermark))
                {
                    using (var paint = new SKPaint())
                    {
                        using (var colorFilter = SKColorFilter.CreateBlendMode(filter, SKBlendMode.DstOut))
                        {
                            const byte opacity = 110;
                            // Alpha 110 of 255 makes every tile partly see-through.
                            paint.Color = paint.Color.WithAlpha(opacity);
                            paint.ColorFilter = colorFilter;
                            paint.IsAntialias = true;

                            var watermarkx = (markedImageWidth - watermarkBmp.Width) / 2;
                            // A watermark wider than the canvas starts at the left edge.
                            if (watermarkx < 0) watermarkx = 0;
                            // The right edge is capped at the canvas width, so a wider watermark
                            // is scaled down into the destination rectangle.
                            var watermarkxRight = watermarkx + (watermarkBmp.Width > markedImageWidth ? markedImageWidth : watermarkBmp.Width);
                            var count = watermarkImageHeight / watermarkBmp.Height;

                            // The loop is inclusive so the remainder is covered too: height 420
                            // with tile height 100 gives count 4 and five tiles, the last one
                            // clipped.
                            for (var i = 0; i <= count; i++)
                            {
                                var watermarky = watermarkBmp.Height * i;
                                var watermarkyBelow = watermarky + watermarkBmp.Height;
                                var watermarkRect = new SKRect(watermarkx, watermarky, watermarkxRight, watermarkyBelow);
                                canvas.DrawBitmap(watermarkBmp, watermarkRect, paint);
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The photo is drawn unscaled at the origin; a missing photo draws nothing.
        /// </summary>
        private void DrawMainImage(SKCanvas canvas, SKBitmap mainImage, bool convertToGrayScale)
        {
            if (mainImage is null) return;
            using (var screenshotPaint = new SKPaint())
            {
                screenshotPaint.Style = SKPaintStyle.StrokeAndFill;
                if (convertToGrayScale)
                {
                    using (var grayBitmap = mainImage.ToGrayscale())
                    {
                        canvas.DrawBitmap(grayBitmap, 0, 0, screenshotPaint);
                        // Returning here keeps the color original from being drawn over the gray
                        // copy.
                        return;
                    }
                }
                canvas.DrawBitmap(mainImage, 0, 0, screenshotPaint);
            }
        }

        /// <summary>
        /// Only values from 1 to 100 are used as given: 85 stays 85, while 0 or 150 become the
        /// default of 70.
        /// </summary>
        private int GetImageQuality(ImageInfo imageInfo)
        {
            if (imageInfo.Quality <= 0 || imageInfo.Quality > 100)
            {
                return ImageInfo.DEFAULT_IMAGE_QUALITY;
            }
            return imageInfo.Quality;
        }

        /// <summary>
        /// Resource names are the fixed prefix, a dot and the file name; the result is null when no
        /// such resource is embedded.
        /// </summary>
        private static Stream GetStream(string filename)
        {
            var assembly = typeof(ImageGenerator).GetTypeInfo().Assembly;
            var resourcePath = $"{RESOURCES_FULLYQUALIFIED_NAME}.{filename}";
            Stream stream = assembly.GetManifestResourceStream(resourcePath);
            if (stream != null)
            {
                // BaseStream is the same resource stream, so the caller owns and disposes it.
                return new StreamReader(stream).BaseStream;
            }

            return null;
        }
    }
}
