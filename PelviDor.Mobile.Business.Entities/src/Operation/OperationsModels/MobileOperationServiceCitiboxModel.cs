
/*
 * Payload for a service operation that extends the inherited service number with status, parent
 * service number, tracking and label codes, pick type, recipient phone, action, endpoint, reason,
 * service type, box number, notes, the Height, Width, Lenght and Weight integers, and a message
 * code; its only constructor takes no arguments.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    public class MobileOperationServiceCitiboxModel : ServiceMobileOperationModel
    {
        public string Status { get; set; }

        public string ParentServiceNumber { get; set; }

        public string Tracking { get; set; }

        public string LabelCode { get; set; }

        public int PickType { get; set; }

        public string RecipientPhone { get; set; }

        public string Action { get; set; }

        public string EndPoint { get; set; }

        public string Reason { get; set; }

        public string ServiceType { get; set; }

        public int BoxNumber { get; set; }

        public string Notes { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        public int Lenght { get; set; }
        public int Weight { get; set; }
        public string MessageCode { get; set; }

        public MobileOperationServiceCitiboxModel()
        {
        }
    }
}
