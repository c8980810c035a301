/*
 * Colours a read flag: true gives white and false gives light blue (187, 222, 251).
 * ServiceIsUnread2ColorValueConverter uses the same pair with the flag's sense reversed.
 */
using System;
using System.Drawing;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RelayRead2ColorValueConverter : MvxValueConverter<bool, object>
    {
        #region Methods
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = value ? Color.White : Color.FromArgb(187, 222, 251);
			return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
		}
        #endregion
    }
}
