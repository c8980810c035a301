/*
 * Colours an amount string: red when it contains a hyphen anywhere, and black when it does not or
 * is null. The colour is turned into a native colour through the IMvxNativeColor service, which is
 * resolved from the container on each call.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class Amount2ColorValueConverter : MvxValueConverter<string, object>
    {
        #region Methods
        protected override object Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = default(Color);
            if (value != null)
            {
                // With this check, "-12.50" gives red and "12.50" gives black.
                if(value.Contains("-"))
                {
                    color = Color.FromArgb(255, 0, 0);
                }
                else
                {
                    color = Color.FromArgb(0, 0, 0);
                }
            }
            else
            {
                color = Color.FromArgb(0, 0, 0);
            }

			return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
		}
        #endregion
    }
}
