/*
 * Holds a title and an image stream for a preview, and disposes the stream when the model's
 * managed resources are released.
 */
using System.IO;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.ViewModels.Preview
{
    public class ImagePreviewModel : Model
    {
        public Stream Image { get; private set; }

        public string Title { get; private set; }

        public ImagePreviewModel(string title, Stream image)
        {
            Image = image;
            Title = title;
        }

        protected override void DisposeManagedResources()
        {
            if (Image != null)
            {
                Image.Dispose();
                // Clearing the reference makes any later dispose pass skip the stream.
                Image = null;
            }
            base.DisposeManagedResources();
        }
    }
}
