/*
 * Android implementation of INativeTextAlignment that turns each TextAlignmentEnum into a boxed
 * GravityFlags value.
 */
using Android.Views;
using JalvaNex.Plugins.Converters.Core.TextAlignment.Enums;
using JalvaNex.Plugins.Converters.Core.TextAlignment.Interfaces;

namespace JalvaNex.Plugins.Converters.Droid
{
    public class NativeTextAlignment : INativeTextAlignment
    {
        #region Implementation of INativeTextAlignment

        public object ToNative(TextAlignmentEnum textAlignment)
        {
            switch (textAlignment)
            {
                case TextAlignmentEnum.Left:
                    return GravityFlags.Left;
                case TextAlignmentEnum.Right:
                    return GravityFlags.Right;
                case TextAlignmentEnum.Center:
                    return GravityFlags.Center;
                case TextAlignmentEnum.Justify:
                    // Android gravity has no justify setting, so Justify becomes FillHorizontal,
                    // which stretches the content horizontally rather than justifying text.
                    return GravityFlags.FillHorizontal;
                // Values outside the four members, which a cast from byte can produce, fall back
                // to Left.
                default:
                    return GravityFlags.Left;
            }
        }

        #endregion
    }
}
