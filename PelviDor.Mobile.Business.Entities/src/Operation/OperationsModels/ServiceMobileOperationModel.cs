/*
 * Base payload for service operations, adding a service number to MobileOperationBaseModel.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class ServiceMobileOperationModel : MobileOperationBaseModel
    {
        public string ServiceNumber { get; set; }
    }
}
