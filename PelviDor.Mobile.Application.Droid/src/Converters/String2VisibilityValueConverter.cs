/*
 * Shows a bound view only when its string passes the IsNullOrEmpty extension as non-empty;
 * otherwise the view is Gone and takes no layout space.
 */
using System;
using System.Globalization;
using Android.Views;
using PelviDor.Mobile.Application.Droid;
using JalvaNex.Libraries.Utilities.Extensions;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class String2VisibilityValueConverter : MvxValueConverter<string, ViewStates>
    {
        protected override ViewStates Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return !value.IsNullOrEmpty() ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
