/*
 * Android implementation of INativeVisibility: Visible maps to ViewStates.Visible and every other
 * value to ViewStates.Gone, which also removes the view from layout.
 */
using Android.Views;
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using JalvaNex.Plugins.Converters.Core.Visibility.Interfaces;

namespace JalvaNex.Plugins.Converters.Droid
{
    public class NativeVisibility : INativeVisibility
    {
        #region Implementation of INativeVisibility

        public object ToNative(VisibilityTypeEnum visibility)
        {
            return visibility == VisibilityTypeEnum.Visible ? ViewStates.Visible : ViewStates.Gone;
        }

        #endregion
    }
}
