/*
 * Colours an unread flag: true gives light blue (187, 222, 251) and false gives white. This
 * reverses RelayRead2ColorValueConverter's use of the same two colours.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ServiceIsUnread2ColorValueConverter : MvxValueConverter<bool, object>
    {
        #region Methods
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = value ? Color.FromArgb(187, 222, 251) : Color.White;
			return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
		}
        #endregion
    }
}
