/*
 * Payload for an unassigned picking, adding a Guid string, messenger and service type to the
 * service number.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationUnassignedPickingModel : ServiceMobileOperationModel
    {
        public string Guid { get; set; }

        public string Messenger { get; set; }

        public string ServiceType { get; set; }
    }
}
