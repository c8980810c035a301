/*
 * Chooses the service-type icon. DELIVERY gets the delivery drawable, and every other
 * ServiceTypeEnum value, including any added one, gets the recollection drawable.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class ServiceTypeToImageValueConverter : MvxValueConverter<ServiceTypeEnum, int>
    {
        protected override int Convert(ServiceTypeEnum value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return (value == ServiceTypeEnum.DELIVERY) ? Resource.Drawable.ic_ServiceType_Delivery : Resource.Drawable.ic_ServiceType_Recollection;
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
                // An exception is logged and 0 is returned instead of a drawable id.
                return 0;
            }
        }
    }
}
