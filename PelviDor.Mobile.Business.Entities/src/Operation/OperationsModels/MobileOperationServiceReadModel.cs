/*
 * Payload for a service read: service number, G3code, a delivery flag and the read type as a
 * string.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceReadModel : MobileOperationBaseModel
	{
		public string ServiceNumber { get; set; }

		public string G3code { get; set; }

		public bool IsDelivery { get; set; }

		public string ReadType { get; set; }
    }
}
