/*
 * Payload recording a session end with the user name and a memory string.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationSessionEndedModel : MobileOperationBaseModel
    {
        public string UserName { get; set; }

        public string Memory { get; set; }
    }
}
