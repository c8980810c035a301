/*
 * Maps a barcode error flag to a text colour: true gives dark red (203, 0, 0) and false gives
 * green (76, 175, 80), made native by the IMvxNativeColor service.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class BarcodeHasErrorToTextColorValueConverter : MvxValueConverter<bool, object>
    {
        #region Methods
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
				Color color = Color.Green;
				color = value ? Color.FromArgb(203, 0, 0) : Color.FromArgb(76, 175, 80);                
				return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
			}
			catch (Exception ex)
			{
				// When the try block throws, the result is the named Green rather than the custom
				// green above, and the service is resolved again.
				Color color = Color.Green;
				return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
			}
        }
        #endregion
    }
}
