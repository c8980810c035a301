/*
 * Selects the map marker background for a point from its type. The type is first mapped to a
 * drawable name. Idle types use a single-colour name such as ic_map_sign_green, and in-operation
 * types use its doubled form such as ic_map_sign_green_green. The name is then looked up as an
 * Android drawable id in the app package.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Platforms.Android;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class MapPointTypeToBackgroundImageValueConverter : MvxValueConverter<PointTypeEnum, int>
    {
        protected override int Convert(PointTypeEnum value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The globals are resolved on every conversion; if the container returns null, the
                // lookup is skipped and the method returns 0.
                var androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                if (androidGlobals != null)
                {
                    var resourceName = "";
                    switch (value)
                    {
                        case PointTypeEnum.OpenIdle:
                            resourceName = "ic_map_sign_green";
                            break;
                        case PointTypeEnum.OpenIdleMark:
                            resourceName = "ic_map_sign_blue";
                            break;
                        case PointTypeEnum.ClosedIdle:
                            resourceName = "ic_map_sign_grey";
                            break;
                        case PointTypeEnum.OpenInOperation:
                            resourceName = "ic_map_sign_green_green";
                            break;
                        case PointTypeEnum.OpenInOperationMark:
                            resourceName = "ic_map_sign_blue_blue";
                            break;
                        // ClosedInOperation shares the default branch, so any unlisted type is
                        // also drawn with ic_map_sign_grey_grey.
                        case PointTypeEnum.ClosedInOperation:
                        default:
                            resourceName = "ic_map_sign_grey_grey";
                            break;
                    }

                    // A name with no matching drawable gives an id of 0, the same value returned
                    // on failure.
                    int id = androidGlobals.ApplicationContext.Resources.GetIdentifier(resourceName, "drawable", androidGlobals.ApplicationContext.PackageName);
                    return id;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
            return 0;
        }
    }
}
