/*
 * Colours route text by lateness: true yields the opaque RGB colour 255,0,0 and false yields
 * 0,0,0, converted by a native colour service resolved from the container on each call.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RouteIsLateToColorValueConverter : MvxValueConverter<bool, object>
    {
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative((value) ? System.Drawing.Color.FromArgb(255, 0, 0) : System.Drawing.Color.FromArgb(0, 0, 0));
        }
    }
}
