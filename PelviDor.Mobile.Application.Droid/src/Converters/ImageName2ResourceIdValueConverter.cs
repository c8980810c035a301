/*
 * Resolves a drawable resource id at runtime from a name string, rather than from a compile-time
 * Resource constant.
 */
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;
using System;
using System.Globalization;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ImageName2ResourceIdValueConverter : MvxValueConverter<string, int>
    {
        private readonly IMvxAndroidGlobals _androidGlobals;

        public ImageName2ResourceIdValueConverter()
        {            
           _androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
        }

        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // Blank or null names return 0 without a lookup. Unknown names also give 0, since
            // GetIdentifier returns 0 when no resource matches.
            if (string.IsNullOrWhiteSpace(value)) return 0;
            return _androidGlobals.ApplicationContext.Resources.GetIdentifier(value, "drawable", _androidGlobals.ApplicationContext.PackageName);            
        }
    }
}
