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
        Pickings = 2,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Orig = 3,
        Dest = 4,
        AllowManualSelectionOnDestination = 5,
        All = 6,
    }
}
