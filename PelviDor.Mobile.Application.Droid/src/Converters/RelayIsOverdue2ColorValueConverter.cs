/*
 * Colours an overdue flag: true gives red (255, 0, 0) and false gives black. The colour is made
 * native through the IMvxNativeColor service, which is resolved on each call.
 */
using System;
using System.Drawing;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RelayIsOverdue2ColorValueConverter : MvxValueConverter<bool, object>
    {
        #region Methods
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = value ? Color.FromArgb(255, 0, 0) : Color.Black;
			return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
		}
        #endregion
    }
}
