using System.Threading.Tasks;
using System.IO;

namespace PelviDor.Mobile.Plugins.BitmapCreator
{
    public interface IBitmapCreator
    {
        /// <summary>
        /// Creates a bitmap.
        /// </summary>
        /// <returns>The bitmap.</returns>
        /// <param name="stream">Data stream where the image is.</param>
        Task<IBitmap> CreateBitmapAsync(Stream stream);

        /// <summary>
        /// Creates a bitmap.
        /// </summary>
        /// <returns>The bitmap.</returns>
        /// <param name="imageFullPath">Image's full path, computer/phone one</param>
        Task<IBitmap> CreateBitmapAsync(string imageFullPath);
    }
}
