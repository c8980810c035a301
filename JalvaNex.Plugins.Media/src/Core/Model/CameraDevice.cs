using System;

namespace JalvaNex.Plugins.Media.Core.Model
{
    /// <summary>
    /// Enum to represent the desired default camera setting.
    /// </summary>
    public enum CameraDevice
    {
        /// <summary>
        /// The explicit values keep the default, 0, as the rear camera.
        /// </summary>
        Rear = 0,
        Front = 1
    };
}
