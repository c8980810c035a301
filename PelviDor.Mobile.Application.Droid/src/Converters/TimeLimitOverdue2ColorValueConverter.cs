/*
 * Colours a time-limit flag: true gives red and false gives black, converted through the
 * IMvxNativeColor service. It matches RouteTimeLimitOverdue2ColorValueConverter case for case.
 */
using System;
using System.Drawing;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class TimeLimitOverdue2ColorValueConverter : MvxValueConverter<bool, object>
    {
        #region Methods
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = value ? Color.Red : Color.Black;
			return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
		}
        #endregion
    }
}
