/*
 * Turns a boolean into a direction arrow: true gives the down arrow and false the up arrow, the
 * same drawables the assignment-type converter uses for delivery and recollection.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class Bool2ServiceTypeSendDrawableValueConverter : MvxValueConverter<bool, int>
    {
        protected override int Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value)
            {
                return Resource.Drawable.ic_down_unselected;
            }
            else
            {
                return Resource.Drawable.ic_up_unselected;
            }
        }
    }
}
