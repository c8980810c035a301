using System;

namespace JalvaNex.Plugins.Media.Core.Model
{
    /// <summary>
    /// Enum to represent the desired quality of the video.
    /// </summary>
    public enum VideoQuality
    {
        /// <summary>
        /// The explicit values fix the order from lowest to highest quality.
        /// </summary>
        Low = 0,
        Medium = 1,
        High = 2
    }
}
