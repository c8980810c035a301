using JalvaNex.Libraries.Utilities.Attributes;
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are bits starting at 0x2, so 0 is not a member and kinds can be combined. The first
    /// StringValue is a code from "1" to "4".
    /// </summary>
    [Flags]
    public enum ServiceTypeEnum
    {
        [StringValue("1", "Entrega")]
        Delivery = 0x2,
        [StringValue("2", "Recogida")]
        Picking = 0x4,
        [StringValue("3", "Entrega no documentada")]
        NonDocumentedDelivery = 0x8,
        [StringValue("4", "Recogida no documentada")]
        NonDocumentedPicking = 0x10
    }
}
