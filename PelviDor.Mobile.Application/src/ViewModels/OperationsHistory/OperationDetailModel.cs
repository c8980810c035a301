/*
 * Holds a page title and a bitmap for an operation's detail image. GetInstanceAsync reads the
 * image stream for a path from the operations history presentation, turns it into a bitmap and
 * returns the filled model. The caller releases the bitmap through DisposeImage.
 */
using JalvaNex.Plugins.Storage.Core;
using PelviDor.Mobile.Plugins.BitmapCreator;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross;
using System.IO;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels.OperationsHistory
{
    public class OperationDetailModel
    {
        public string PageTitle { get; private set; }

        public IBitmap Image { get; private set; }

        protected IBitmapCreator BitmapCreator => Mvx.IoCProvider.Resolve<IBitmapCreator>();

        protected IStorageManager StorageManager => Mvx.IoCProvider.Resolve<IStorageManager>();

        private OperationDetailModel(string pageTitle)
        {
            PageTitle = pageTitle;
        }

        public static async Task<OperationDetailModel> GetInstanceAsync(string imagePath, string pageTitle)
        {
            var result = new OperationDetailModel(pageTitle);

            // The stream is disposed as soon as this block ends, so the bitmap must be fully built
            // from it inside the block.
            using (var memoryStream = await PresentationContainer.OperationsHistory.GetImageAsync(imagePath) as Stream)
            {
                result.Image = await result.BitmapCreator.CreateBitmapAsync(memoryStream);
            }

            return result;
        }

        public void DisposeImage()
        {
            // Setting Image to null after disposal makes repeated calls do nothing.
            if (Image != null)
            {
                Image.Dispose();
                Image = null;
            }
        }
    }
}
