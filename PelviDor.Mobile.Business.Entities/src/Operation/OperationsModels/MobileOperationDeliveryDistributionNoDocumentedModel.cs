/*
 * Has the same six fields as MobileOperationDeliveryDistributionModel, declared on a separate
 * ServiceMobileOperationModel subtype with no base shared between the two.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationDeliveryDistributionNoDocumentedModel : ServiceMobileOperationModel
    {
        public string ServiceType { get; set; }

        public int State { get; set; }

        public int PickType { get; set; }

        public string ServiceFranchise { get; set; }

        public string G3code { get; set; }

        public string Notes { get; set; }
    }
}
