using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes
{
    /// <summary>
    /// The one-letter StringValue is the code for each mode. Only the first text is filled in.
    /// </summary>
    public enum ReceiverTypeExecutionModeEnum
    {
        [StringValue("A","")]
        DeliveriesAndPickings = 0,
        [StringValue("E","")]
        Deliveries = 1,
        [StringValue("R","")]
        Pickings = 2
    }
}
