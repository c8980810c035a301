/*
 * Chooses a font for a read flag: false gives the default bold typeface and true gives the default
 * normal one. It returns an Android Typeface directly, with no container lookup.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;

using Android.Graphics;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RelayIsRead2FontStyleValueConverter : MvxValueConverter<bool, Typeface>
    {
        #region Methods
        protected override Typeface Convert(bool value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!value)
                return Android.Graphics.Typeface.DefaultFromStyle(Android.Graphics.TypefaceStyle.Bold);
            else
                return Android.Graphics.Typeface.DefaultFromStyle(Android.Graphics.TypefaceStyle.Normal);
        }
        #endregion
    }
}
