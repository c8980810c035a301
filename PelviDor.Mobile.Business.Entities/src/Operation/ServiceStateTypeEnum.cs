using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The first StringValue is the state code. Picked and Delivered hold numeric texts in the
    /// second slot instead of labels. Value 7 is not used.
    /// </summary>
    public enum ServiceStateTypeEnum
    {
        [StringValue("", "")]
        Unknow = 0,
        [StringValue("REC", "Pendiente de recoger")]
        ToBePicked = 1,
        [StringValue("PEN", "Pendiente de entregar")]
        ToBeDelivered = 2,
        [StringValue("INR", "")]
        PickingIncident = 3,
        [StringValue("INC", "")]
        DeliveryIncident = 4,
        [StringValue("FIR", "49")]
        Picked = 5,
        [StringValue("FIN", "00")]
        Delivered = 6,
        [StringValue("D", "")]
        Deleted = 8, // Dar de baja administrativa

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        FinishedOnDelivery = 9,
        FinishedOnPickup = 10,
        DeliveryRefused = 11,
        PickingRefused = 12,
        StandBy = 13,
        Completed = 14,
        Unassigned = 15,
        UnknownState = 16,
        ENDROUTE = 17,
        UNASSIGNED = 18,
        Incident = 19,
        Finalized = Delivered,
        Finished = 21,
        ASSIGNED = 22,
        WAITING = 23,
        PICKED_UP = 24,
        [StringValue("", "")]
        Unknown = Unknow,
        TempIncident = 26,
        Confirmed = 27,
        Closed = 28,
        Invoiced = 29,
        Terminated = 30,
        [StringValue("FIN", "00")]
        DELIVERED = Delivered,
    }
}
