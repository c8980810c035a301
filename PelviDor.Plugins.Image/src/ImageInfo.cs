/*
 * Input for one generated image: photo bytes, caption texts, grayscale choice and JPEG quality.
 */
using System.IO;

namespace PelviDor.Plugins.Image
{
    public class ImageInfo
    {
        public const int DEFAULT_IMAGE_QUALITY = 70;
        public MemoryStream ImageStream { get; set; }
        /// <summary>
        /// A non-empty signer adds a caption row.
        /// </summary>
        public string SignerName { get; set; }
        public string FormattedDate { get; set; }
        public string OperationTitle { get; set; }
        public string ServicesInfo { get; set; }
        public bool ConvertToGrayscale { get; set; }
        /// <summary>
        /// Out-of-range values fall back to the default when encoding.
        /// </summary>
        public int Quality { get; set; } = DEFAULT_IMAGE_QUALITY;
    }
}
