/*
 * Read-only result passed to a capture's success callback: the photo's path, its optional stream,
 * and an optional thumbnail path and stream. The Has flags report which optional parts were
 * filled; an empty thumbnail path counts as absent.
 */
using System.IO;

namespace JalvaNex.Plugins.Media.Core.Model
{
    public class TakePhotoResult
    {
        public string PhotoPath { get; private set; }
        public Stream PhotoStream { get; private set; }
        public bool HasPhotoStream => PhotoStream != null;
        public string ThumbnailPath { get; private set; }
        public bool HasThumbnailPath => !string.IsNullOrEmpty(ThumbnailPath);
        public Stream ThumbnailStream { get; private set; }
        public bool HasThumbnailStream => ThumbnailStream != null;

        public TakePhotoResult(string photoPath, Stream photoStream, string thumbnailPath, Stream thumbnailStream)
        {
            PhotoPath       = photoPath;
            PhotoStream     = photoStream;
            ThumbnailPath   = thumbnailPath;
            ThumbnailStream = thumbnailStream;
        }
    }
}
