/*
 * Documented-delivery record with Messenger, ServiceType and G3code strings; its shape matches
 * MobileOperationDocumentedPickingModel exactly.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationDocumentedDeliveryModel : ServiceMobileOperationModel
    {
        public string Messenger { get; set; }

        public string ServiceType { get; set; }

        public string G3code { get; set; }
    }
}
