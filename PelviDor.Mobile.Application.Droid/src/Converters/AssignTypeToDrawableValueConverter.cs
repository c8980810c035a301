/*
 * Chooses the list icon for a service assignment from its status value, collapsing many states
 * into four drawables. Most delivery states, including DELIVERY_DONE and DELIVERY_UNDONE, share
 * the down arrow. Recollection states share the up arrow, except RECOLLECTION_DONE and
 * RECOLLECTION_UNDONE, which join the end-of-depot, back-delivery and multidelivery states under
 * the done icon. The two material states share the material icon, and any status not listed yields
 * 0.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class AssignTypeToDrawableValueConverter : MvxValueConverter<ServiceAssignmentTypeEnum, int>
    {
        protected override int Convert(ServiceAssignmentTypeEnum value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                switch (value)
                {
                    case ServiceAssignmentTypeEnum.DELIVERY_ASSIGNATED:
                    case ServiceAssignmentTypeEnum.DELIVERY_SCANNED:
                    case ServiceAssignmentTypeEnum.DELIVERY_DONE:
                    case ServiceAssignmentTypeEnum.DELIVERY_UNDONE:
                    case ServiceAssignmentTypeEnum.DELIVERY_PHONE_SCANNED:
                    case ServiceAssignmentTypeEnum.DELIVERY_MANUALLY_SCANNED:
                    case ServiceAssignmentTypeEnum.DELIVERY_ASSIGNATED_DISTRIBUTION:
                    case ServiceAssignmentTypeEnum.DELIVERY_IN_DEPOT:
                    case ServiceAssignmentTypeEnum.DELIVERY_SATURDAY:
                    case ServiceAssignmentTypeEnum.DELIVERY_OUT_OF_DATE:
                    case ServiceAssignmentTypeEnum.DELIVERY_MERGED:
                    case ServiceAssignmentTypeEnum.DELIVERY_WAIT_1:
                    case ServiceAssignmentTypeEnum.DELIVERY_WAIT_2:
                    case ServiceAssignmentTypeEnum.DELIVERY_WAIT_3:
                        return Resource.Drawable.ic_down_unselected;
                    // Recollection states that are assigned, scanned, out of date or waiting draw
                    // the up arrow.
                    case ServiceAssignmentTypeEnum.RECOLLECTION_ASSIGNATED:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_SCANNED:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_PHONE_SCANNED:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_MANUALLY_SCANNED:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_OUT_OF_DATE:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_WAIT_1:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_WAIT_2:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_WAIT_3:
                        return Resource.Drawable.ic_up_unselected;
                    // DELIVERY_DONE is not in this group; it stays with the down-arrow cases
                    // above, while the finished recollection states land here.
                    case ServiceAssignmentTypeEnum.RECOLLECTION_DONE:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_UNDONE:
                    case ServiceAssignmentTypeEnum.MULTIDELIVERY_DONE:
                    case ServiceAssignmentTypeEnum.BACK_DELIVERY:
                    case ServiceAssignmentTypeEnum.DELIVERY_END_DEPORT:
                    case ServiceAssignmentTypeEnum.RECOLLECTION_END_DEPORT:
                    case ServiceAssignmentTypeEnum.DELIVERY_BACK_END_DEPORT:
                        return Resource.Drawable.ic_ServiceType_Done;
                    // Both material states, plain collect and merged, map to the material icon.
                    case ServiceAssignmentTypeEnum.MATERIAL_COLLECT:
                    case ServiceAssignmentTypeEnum.MATERIAL_COLLECTION_MERGED:
                        return Resource.Drawable.ic_ServiceType_Material;
                    // Enum members without a case get 0, so they have no service icon of their
                    // own.
                    default:
                        return 0;
                }
            }
            catch (Exception)
            {
                // Unlike the sibling converters, nothing is logged here, and any exception simply
                // yields 0.
                return 0;
            }
        }
    }
}
