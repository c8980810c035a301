/*
 * Payload for a completed stop with its description and ETA, both strings.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationStopCompletedModel : MobileOperationBaseModel
    {
        public string Description { get; set; }

        public string ETA { get; set; }
    }
}
