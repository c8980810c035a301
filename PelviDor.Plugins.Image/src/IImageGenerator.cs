/*
 * Builds a captioned JPEG and tests image bytes for blankness.
 */
using System.IO;

namespace PelviDor.Plugins.Image
{
    public interface IImageGenerator
    {
        MemoryStream GenerateImage(ImageInfo imageInfo);

        bool CheckStreamIsEmpty(MemoryStream stream);
    }
}
