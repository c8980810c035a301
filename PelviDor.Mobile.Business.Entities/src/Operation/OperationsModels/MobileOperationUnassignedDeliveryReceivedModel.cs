/*
 * Payload for a received unassigned delivery, adding messenger and service type to the service
 * number.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationUnassignedDeliveryReceivedModel : ServiceMobileOperationModel
    {
		public string Messenger { get; set; }

        public string ServiceType { get; set; }
    }
}
