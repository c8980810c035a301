/*
 * Colours the main search text: light gray when the IsNullOrEmpty extension reports it empty, and
 * black otherwise.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class MainSearchTextToTextColorValueConverter : MvxValueConverter<string, object>
    {
        #region Methods
        protected override object Convert(string text, Type targetType, object parameter, CultureInfo culture)
        {
			try
			{
				Color color = Color.Black;
                if (text.IsNullOrEmpty()) color = Color.LightGray;
                else color = Color.Black;
				// The colour goes through the IMvxNativeColor service from the MvvmCross
				// container. The catch resolves that service a second time to return black for any
				// exception.
				return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
			}
			catch (Exception ex)
			{
				Color color = Color.Black;
				return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
			}            
        }
        #endregion
    }
}
