/*
 * Colours a completion flag: true gives dark green (0, 128, 0) and false gives black, both made
 * native by the IMvxNativeColor service.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class AssignmentIsComplete2ColorValueConverter : MvxValueConverter<bool, object>
    {
        #region Methods
        protected override object Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                IMvxNativeColor nativeColorFactory = Mvx.IoCProvider.Resolve<IMvxNativeColor>();
                Color color = Color.FromArgb(0, (value ? 128 : 0), 0);
				return nativeColorFactory.ToNative(color);
			}
			catch (Exception ex)
            {
                // If resolving the service or converting the colour throws, the binding gets null
                // instead of a colour.
                return null;
            }
        }
        #endregion
    }
}
