/*
 * Picks one of two drawables by name for a nullable flag and returns its identifier from the
 * application package. It returns 0 when the globals object is null or when an exception is
 * logged.
 */
using System;
using System.Globalization;

using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;

using PelviDor.Mobile.Libraries.Logging;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class RouteActiveToImageValueConverter : MvxValueConverter<bool?, int>
    {
        protected override int Convert(bool? value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                IMvxAndroidGlobals androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                // Only HasValue is tested: null picks ic_action_transit_one, while true and false
                // both pick ic_action_transit_two.
                if (androidGlobals != null)
                    return !value.HasValue? androidGlobals.ApplicationContext.Resources.GetIdentifier("ic_action_transit_one", "drawable", androidGlobals.ApplicationContext.PackageName): androidGlobals.ApplicationContext.Resources.GetIdentifier("ic_action_transit_two", "drawable", androidGlobals.ApplicationContext.PackageName);
            }
            catch (Exception ex) { LoggingManager.Instance.ErrorAsync(ex); }
            return 0;
        }
    }
}
