/*
 * Picks the arrow for an expandable group header: true gives the expand arrow drawable and false
 * gives the shrink arrow.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class GroupExpandStateToImageValueConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (value) ? Resource.Drawable.ic_menu_general_expand_arrow : Resource.Drawable.ic_menu_general_shrink_arrow;
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
                // On any exception the error is logged and 0 is returned instead of a drawable id.
                return 0;
            }
        }
    }
}
