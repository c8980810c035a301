/*
 * Shared base for delivery assignment types. Known services must be delivery or interfranchise
 * ones, the icon depends on whether the service is known, and the delivery barcode label is set
 * here.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    public abstract class AssignmentTypeBaseDelivery : AssignmentTypeBase
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Interfranchise;

        /// <summary>
        /// A number missing from the service catalogue passes, so unknown services can still be
        /// taken. A known service of any other type is rejected.
        /// </summary>
        public override async Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            var allServices = await AllServices.Instance;
            if (allServices.Contains(serviceNumber))
            {
                var service = await allServices.GetServiceAsync(serviceNumber);
                return service.ServiceType == ServiceTypeEnum.Delivery ||
                       service.ServiceType == ServiceTypeEnum.Interfranchise;
            }
            return true;
        }

        /// <summary>
        /// Known and unknown services get different icons.
        /// </summary>
        public override async Task<string> GetImageIdAsync(string serviceNumber)
        {
            return (await AllServices.Instance).Contains(serviceNumber)
                       ? IMAGEID_ASSIGNMENT_DELIVERY
                       : IMAGEID_ASSIGNMENT_DELIVERY_UNKNOWN;
        }
        public override string BarcodeLabel => TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Delivery");
    }
}
