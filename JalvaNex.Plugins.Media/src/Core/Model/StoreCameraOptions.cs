using System;

namespace JalvaNex.Plugins.Media.Core.Model
{
    public class StoreCameraOptions : StoreMediaOptions
    {
        /// <summary>
        /// The default camera to use when opening the camera dialog.
        /// </summary>
        public CameraDevice DefaultCamera { get; set; }
        /// <summary>
        /// Specify this to resize the photo after it is taken, in pixels.
        /// Only one dimension is enough to specify the scaling transformation.
        /// </summary>
        public int MaxHeight { get; set; }
        /// <summary>
        /// Specify this to resize the photo after it is taken, in pixels.
        /// </summary>
        public int MaxWidth { get; set; }
        /// <summary>
        /// The larger of the two limits becomes the bound for the long side. For example, MaxHeight
        /// 800 with MaxWidth 0 limits the long side to 800.
        /// </summary>
        public int MaxDimension { get { return Math.Max(this.MaxHeight, this.MaxWidth); } }
        public int PercentQuality { get; set; }
        /// <summary>
        /// Resizing turns on whenever either limit is positive. With both at 0 the photo keeps its
        /// size.
        /// </summary>
        public bool ResizePicture { get { return this.MaxHeight > 0 || this.MaxWidth > 0; } }
        /// <summary>
        /// Specify this to rescale the thumbnail image after it is taken, in pixels.
        /// Only one dimension is enough to specify the scaling transformation.
        /// </summary>
        public int ThumbnailMaxHeight { get; set; }
        /// <summary>
        /// Specify this to rescale the thumbnail image after it is taken, in pixels.
        /// </summary>
        public int ThumbnailMaxWidth { get; set; }
        /// <summary>
        /// A value of 0 or less makes the picker fall back to its default thumbnail size.
        /// </summary>
        public int ThumbnailMaxDimension { get { return Math.Max(this.ThumbnailMaxHeight, this.ThumbnailMaxWidth); } }
        public bool CreateThumbnail { get; set; }
        public bool RotateOriginalImage { get; set; }
        public bool ReturnImageStream { get; set; }

        /// <summary>
        /// By default the picker applies rotation, returns a stream at quality 100, does not resize
        /// and does not create a thumbnail.
        /// </summary>
        public StoreCameraOptions() : base()
        {
            this.PercentQuality    = 100;
            this.ReturnImageStream = true;
            this.RotateOriginalImage = true;
        }
    }
}
