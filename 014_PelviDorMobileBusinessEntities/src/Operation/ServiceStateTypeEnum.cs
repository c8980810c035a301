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
        Deleted = 8 // Dar de baja administrativa
    }
}
