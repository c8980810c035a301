
/*
 * Payload carrying a service number, an Eta string and an integer HourType that this class does
 * not interpret.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceWithPlannedArrivalTimeModel : MobileOperationBaseModel
    {
        public string ServiceNumber { get; set; }

        public string Eta { get; set; }

        public int HourType { get; set; }
    }
}
