/*
 * Payload for an unassigned service, adding a Guid string, messenger and service type to the
 * inherited service number.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceUnassignedModel : ServiceMobileOperationModel
    {
        public string Guid { get; set; }

        public string Messenger { get; set; }

        public string ServiceType { get; set; }
    }
}
