/*
 * Grays out a time text that is exactly the literal HH:mm, using RGB 128,128,128. Any other
 * string, including null, stays at RGB 0,0,0.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class Time2ColorValueConverter : MvxValueConverter<string, object>
    {
        protected override object Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            System.Drawing.Color color_value = System.Drawing.Color.FromArgb(0, 0, 0);
            if (value == "HH:mm")
            {
                color_value = System.Drawing.Color.FromArgb(128, 128, 128);
            }
            // The colour service is resolved from the container on each call.
            return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color_value);
        }
    }
}
