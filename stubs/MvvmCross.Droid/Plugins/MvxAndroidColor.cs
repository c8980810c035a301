// Replacement for MvvmCross written for this project: the color plugin's Android half.
using MvvmCross.UI;

namespace MvvmCross.Plugin.Color.Platforms.Android
{
    public class MvxAndroidColor : IMvxNativeColor
    {
        public object ToNative(System.Drawing.Color color)
        {
            return global::Android.Graphics.Color.Argb(color.A, color.R, color.G, color.B);
        }
    }
}
