/*
 * Colours the volume state text: UNKNOWKN gives black, ERROR red and VALID green, made native
 * through the IMvxNativeColor service. An exception yields black.
 */
using System;
using System.Drawing;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.UI;

using PelviDor.Mobile.Presentation.Logic.Views.Assign;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class VolumeValidToTextColorValueConverter : MvxValueConverter<VolumesStateEnum, object>
    {
        #region Methods
        protected override object Convert(VolumesStateEnum value, Type targetType, object parameter, CultureInfo culture)
        {
			try
			{
				// Black is the starting value, so a VolumesStateEnum member without a case, or a
				// cast integer outside the enum, also comes out black.
				Color color = Color.Black;
                switch(value)
                {
                    case VolumesStateEnum.UNKNOWKN:
                        color = Color.Black;
                        break;
                    case VolumesStateEnum.ERROR:
                        color = Color.Red;
                        break;
                    case VolumesStateEnum.VALID:
                        color = Color.Green;
                        break;
                }
				return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
			}
			catch (Exception ex)
			{
				// The fallback resolves the native colour service again instead of reusing one
				// from the try.
				Color color = Color.Black;
				return Mvx.IoCProvider.Resolve<IMvxNativeColor>().ToNative(color);
			}            
        }
        #endregion
    }
}
