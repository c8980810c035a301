using System;
using System.IO;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// One photo of a free capture as its page shows it: the thumbnail's stream and the key under
    /// which the presentation keeps the photo (the key removes it again).
    /// </summary>
    public class PhotoCaptured : IDisposable
    {
        public PhotoFreeCaptureViewModel Parent { get; }

        public Stream PhotoStream { get; private set; }

        public string PhotoKey { get; }

        /// <summary>
        /// The photo's place among the captured ones, as "2/5".
        /// </summary>
        public string PageTitle => $"{Parent.Photos.IndexOf(this) + 1}/{Parent.Photos.Count}";

        public PhotoCaptured(PhotoFreeCaptureViewModel parent, Stream photoStream, string photoKey)
        {
            Parent = parent;
            PhotoStream = photoStream;
            PhotoKey = photoKey;
        }

        public void Dispose()
        {
            PhotoStream?.Dispose();
            PhotoStream = null;
        }
    }
}
