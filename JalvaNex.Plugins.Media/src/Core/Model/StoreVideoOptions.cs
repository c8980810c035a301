using System;

namespace JalvaNex.Plugins.Media.Core.Model
{
    /// <summary>
    /// Represents the settings when taking a video.
    /// </summary>
    public class StoreVideoOptions : StoreCameraOptions
    {
        /// <summary>
        /// By default a video is requested at high quality with a desired length of 10 minutes.
        /// </summary>
        public StoreVideoOptions() : base()
        {
            Quality = VideoQuality.High;
            DesiredLength = TimeSpan.FromMinutes(10);
        }

        /// <summary>
        /// Set this property to specify the Desired Length of the video. Note that this cannot be guaranteed.
        /// </summary>
        public TimeSpan DesiredLength { get; set; }

        /// <summary>
        /// The desired quality of the video.
        /// </summary>
        public VideoQuality Quality { get; set; }
    }
}
