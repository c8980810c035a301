/*
 * Payload reporting a time correction: previous and corrected times as strings and whether the
 * time was changed.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationTimeUpdatedModel : MobileOperationBaseModel
    {
        public string PreviousTmTime { get; set; }

        public string CorrectedTmTime { get; set; }

        public bool TimeWasUpdated { get; set; }
    }
}
