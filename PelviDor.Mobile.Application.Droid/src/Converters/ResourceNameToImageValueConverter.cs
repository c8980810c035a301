/*
 * Looks up a drawable by name in the application package and returns its integer identifier, or 0.
 */
using System;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;

using PelviDor.Mobile.Libraries.Logging;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ResourceNameToImageValueConverter : MvxValueConverter<string, int>
    {
        protected override int Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                IMvxAndroidGlobals androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                // GetIdentifier gives 0 for an unknown name. A null globals object also falls
                // through to the final 0, and so does any exception once it is logged.
                if (androidGlobals != null)
                    return androidGlobals.ApplicationContext.Resources.GetIdentifier(value, "drawable", androidGlobals.ApplicationContext.PackageName);
            }
            catch (Exception ex) { LoggingManager.Instance.ErrorAsync(ex); }
            return 0;
        }
    }
}
