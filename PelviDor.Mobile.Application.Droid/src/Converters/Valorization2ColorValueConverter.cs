/*
 * Maps a boolean valorization flag to a text colour: true gives RGB 255,0,0 and false gives RGB
 * 0,0,0, the same pair RouteIsLateToColorValueConverter uses. The result is returned as a native
 * colour from IMvxNativeColor, which is resolved per call.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class Valorization2ColorValueConverter : MvxValueConverter<bool,object>
    {
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Drawing.Color dValue;
            if (value == true)
            {
                dValue = System.Drawing.Color.FromArgb(255, 0, 0);
            }
            else
            {
                dValue = System.Drawing.Color.FromArgb(0, 0, 0);
            }

            return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(dValue);
        }
    }
}
