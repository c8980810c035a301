/*
 * Documented-picking record with Messenger, ServiceType and G3code strings, the same shape as
 * MobileOperationDocumentedDeliveryModel.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationDocumentedPickingModel : ServiceMobileOperationModel
    {
        public string Messenger { get; set; }

        public string ServiceType { get; set; }

        public string G3code { get; set; }
    }
}
