using System;

namespace PelviDor.Mobile.Plugins.BitmapCreator
{
    /// <summary>
    /// Disposing releases the native image memory; callers own each returned instance.
    /// </summary>
    public interface IBitmap : IDisposable
    {
        /// <summary>
        /// The internal native bitmap.
        /// </summary>
        object NativeBitmap { get; }
    }
}
