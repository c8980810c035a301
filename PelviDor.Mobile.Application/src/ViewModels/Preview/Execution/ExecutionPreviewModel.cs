using System.IO;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Plugins.BitmapCreator;

namespace PelviDor.Mobile.Application.ViewModels.Preview.Execution
{
    /// <summary>
    /// One page of an execution's previews: its title and the picture it shows.
    /// </summary>
    public class ExecutionPreviewModel
    {
        public string PageTitle { get; }

        public IBitmap Image { get; private set; }

        private ExecutionPreviewModel(string pageTitle)
        {
            PageTitle = pageTitle;
        }

        /// <summary>
        /// Reads the picture from the stream (from its current position).
        /// </summary>
        public static async Task<ExecutionPreviewModel> GetInstanceAsync(Stream content, string pageTitle)
        {
            var result = new ExecutionPreviewModel(pageTitle);
            result.Image = await Mvx.IoCProvider.Resolve<IBitmapCreator>().CreateBitmapAsync(content);
            return result;
        }

        public void DisposeImage()
        {
            Image?.Dispose();
            Image = null;
        }
    }
}
