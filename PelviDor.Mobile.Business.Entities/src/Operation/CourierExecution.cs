namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Courier deposit details of an execution: the courier's tracking number and label, and the
    /// customer's phone.
    /// </summary>
    public class CourierExecution
    {
        public string TrackingNumber { get; set; }
        public string LabelCode { get; set; }
        public string PhoneNumber { get; set; }
        public string Notes { get; set; }
        public ServicePickTypeEnum PickType { get; set; }
        public string SubTitle { get; set; }
    }
}
