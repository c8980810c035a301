/*
 * Wraps an Android Bitmap as an IBitmap, handing it out as a plain object and disposing it at most
 * once.
 */
using Android.Graphics;

namespace PelviDor.Mobile.Plugins.BitmapCreator.Droid
{
    internal class DroidBitmap : IBitmap
    {
        private Bitmap _nativeBitmap;
        public object NativeBitmap
        {
            get
            {
                return _nativeBitmap;
            }
        }

        public DroidBitmap(Bitmap droidBitmap)
        {
            _nativeBitmap = droidBitmap;
        }

        public void Dispose()
        {
            if (_nativeBitmap != null)
            {
                _nativeBitmap.Dispose();
                // Clearing the field makes a second Dispose call do nothing, and NativeBitmap then
                // returns null.
                _nativeBitmap = null;
            }
        }
    }
}
