/*
 * Checks ImageGenerator, which builds a proof image from a photo plus text fields and decides
 * whether a stream holds a blank image. Input images are made in memory with SkiaSharp.
 */
using System.IO;
using PelviDor.Plugins.Image;
using SkiaSharp;
using Xunit;

namespace Plugins.Tests
{
    public class ImageGeneratorTests
    {
        /// <summary>
        /// Fills a bitmap of the given size with one colour and encodes it as PNG at quality 100.
        /// Disposing the SkiaSharp objects is fine because the bytes are copied into the returned
        /// MemoryStream first.
        /// </summary>
        private static MemoryStream Png(int width, int height, SKColor color)
        {
            using (var bitmap = new SKBitmap(width, height))
            {
                bitmap.Erase(color);
                using (var image = SKImage.FromBitmap(bitmap))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return new MemoryStream(data.ToArray());
                }
            }
        }

        [Fact]
        public void Proof_image_keeps_the_photo_width_and_adds_text_rows_below_it()
        {
            var generator = new ImageGenerator();
            using (var result = generator.GenerateImage(new ImageInfo { ImageStream = Png(300, 200, SKColors.Red), SignerName = "Anna", FormattedDate = "13/12/2026", OperationTitle = "Delivery", ServicesInfo = "S-1" }))
            using (var decoded = SKBitmap.Decode(result.ToArray()))
            {
                Assert.Equal(300, decoded.Width);
                // The width stays at the photo's 300 pixels, and the text rows make the result
                // taller than the photo's 200 pixels.
                Assert.True(decoded.Height > 200);
                Assert.False(generator.CheckStreamIsEmpty(result));
            }

            using (var noPhoto = generator.GenerateImage(new ImageInfo { OperationTitle = "Pick-up" }))
            using (var decoded = SKBitmap.Decode(noPhoto.ToArray()))
            {
                // Without a photo the image still gets a fixed width of 480 pixels.
                Assert.Equal(480, decoded.Width);
            }
        }

        [Fact]
        public void Blank_signature_counts_as_empty()
        {
            var generator = new ImageGenerator();
            // An image of one white colour counts as empty, and so does a stream with no bytes.
            Assert.True(generator.CheckStreamIsEmpty(Png(50, 50, SKColors.White)));
            Assert.True(generator.CheckStreamIsEmpty(new MemoryStream()));
        }
    }
}
