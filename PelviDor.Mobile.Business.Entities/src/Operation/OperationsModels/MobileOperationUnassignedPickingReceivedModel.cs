/*
 * Payload for a received unassigned picking, adding messenger and service type to the service
 * number.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationUnassignedPickingReceivedModel : ServiceMobileOperationModel
    {
		public string Messenger { get; set; }

        public string ServiceType { get; set; }
    }
}
