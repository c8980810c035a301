/*
 * Colours a route's date text. When the text equals the localized Label_Item_FinalizeDate string
 * it is drawn light gray, and any other text is black. The result is a platform colour produced by
 * IMvxNativeColor.
 */
using System;
using System.Globalization;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.UI;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RouteDateString2TextColorValueConverter : MvxValueConverter<string, object>
    {
        protected IMvxLanguageBinder TextSource { get; }
        protected IMvxNativeColor NativeColorService { get; }

        public RouteDateString2TextColorValueConverter()
        {
            TextSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
            NativeColorService = Mvx.IoCProvider.Resolve<IMvxNativeColor>();
        }

        protected override object Convert(string text, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var defaultColor = System.Drawing.Color.Black;
                var colorValue = defaultColor;
                // The match is an exact ordinal comparison with the text for the current language,
                // so a date value, or a label with extra spaces, stays black.
                if (text == TextSource.GetText("Label_Item_FinalizeDate"))
                {
                    colorValue = System.Drawing.Color.LightGray;
                }
                else
                {
                    colorValue = System.Drawing.Color.Black;
                }

                return NativeColorService.ToNative(colorValue);
            }
            catch(Exception)
            {
                // Failures fall back to black, the same colour as the no-match case.
                return NativeColorService.ToNative(System.Drawing.Color.Black);
            }
        }
    }
}
