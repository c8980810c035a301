/*
 * Maps a boolean binding to a checkbox drawable id: true shows the checked box and false shows the
 * empty one.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class AllowGoogleNavigationToImageValueConverter : MvxValueConverter<bool, int>
    {

        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (value) ? Resource.Drawable.ic_checkbox_checked : Resource.Drawable.ic_checkbox;
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
                // After the exception is logged, 0 is returned in place of a drawable id, the same
                // fallback the other drawable converters here use.
                return 0;
            }
        }
    }
}
