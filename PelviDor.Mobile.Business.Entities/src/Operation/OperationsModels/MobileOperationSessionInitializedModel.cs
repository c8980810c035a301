/*
 * Payload recording a session start: user name, a ResetSync flag and free information text.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationSessionInitializedModel : MobileOperationBaseModel
    {
        public string UserName { get; set; }

        public bool ResetSync { get; set; }

        public string Information { get; set; }
    }
}
