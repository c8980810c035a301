/*
 * Picks a colour from a route's unread flag: true gives the RGB colour 187,222,251 and false gives
 * 255,255,255, both converted to a native colour by a service resolved per call.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RouteIsUnread2ColorValueConverter : MvxValueConverter<bool, object>
    {
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative((value) ? System.Drawing.Color.FromArgb(187, 222, 251) : System.Drawing.Color.FromArgb(255, 255, 255));
        }
    }
}
