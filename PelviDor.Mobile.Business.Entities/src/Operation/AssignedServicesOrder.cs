namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// One way of ordering the assigned services, with the text shown for it.
    /// </summary>
    public class AssignedServicesOrder
    {
        public AssignedServicesOrderEnum OrderType { get; set; }
        public string Description { get; set; }
    }
}
