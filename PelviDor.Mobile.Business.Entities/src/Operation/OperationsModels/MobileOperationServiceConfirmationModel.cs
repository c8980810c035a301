/*
 * Payload for a service confirmation: service number, service date as a string, and a
 * picked-return flag.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceConfirmationModel : MobileOperationBaseModel
	{
		public string ServiceNumber { get; set; }

        public string ServiceDate { get; set; }

        public bool PickedReturn { get; set; }
    }
}
