/*
 * Maps a service satisfaction value to the drawable resource id that MvvmCross bindings on Android
 * show for it. Good, Average and Poor each get their own icon.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Business.Entities.Operation;
using MvvmCross.Converters;
using PelviDor.Mobile.Application.Droid;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ServiceSatisfactionEnum2DrawableValueConverter : MvxValueConverter<ServiceSatisfactionEnum, int>
    {
        protected override int Convert(ServiceSatisfactionEnum value, Type targetType, object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case ServiceSatisfactionEnum.Good:
                    return Resource.Drawable.ic_good;
                case ServiceSatisfactionEnum.Average:
                    return Resource.Drawable.ic_average;
                case ServiceSatisfactionEnum.Poor:
                    return Resource.Drawable.ic_poor;
                // Any other value falls back to the not-specified icon, including one cast from an
                // undefined number.
                default:
                    return Resource.Drawable.ic_not_specified;
            }
        }
    }
}
