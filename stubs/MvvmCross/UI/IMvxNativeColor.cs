// Replacement for MvvmCross written for this project: turning a color into the platform's color.
using System.Drawing;

namespace MvvmCross.UI
{
    public interface IMvxNativeColor
    {
        object ToNative(Color color);
    }
}
