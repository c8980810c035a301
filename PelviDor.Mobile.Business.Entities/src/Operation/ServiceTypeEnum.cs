/*
 * Bit flags of service kinds on a long base, so values up to 0x40000000000 fit. The four base
 * kinds carry a numeric code and a Spanish label in StringValue. Many later names are aliases that
 * share one of those bits rather than having bits of their own.
 */
using JalvaNex.Libraries.Utilities.Attributes;
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    [Flags]
    public enum ServiceTypeEnum : long
    {
        [StringValue("1", "Entrega")]
        Delivery = 0x2,
        [StringValue("2", "Recogida")]
        Picking = 0x4,
        [StringValue("3", "Entrega no documentada")]
        NonDocumentedDelivery = 0x8,
        [StringValue("4", "Recogida no documentada")]
        NonDocumentedPicking = 0x10,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        CustomerReturn = 0x1,
        Nondocumented = 0x40,
        NonProgrammed = 0x80,
        Manifest = 0x100,
        Distribution = 0x200,
        Luggage = 0x400,
        /// <summary>
        /// Because aliases share a bit, a combined value such as Delivery|Picking = 0x6 also passes
        /// HasFlag(Pickup), HasFlag(Recogida) and HasFlag(CustomerPickup).
        /// </summary>
        CustomerPickup = Picking,
        Reopened = 0x1000,
        Interfranchise = NonDocumentedDelivery,
        Paquete = NonDocumentedPicking,
        ServicioRecogidaLogistica = Picking,
        Regularized = 0x10000,
        AssignmentIt = 0x20000,
        Recogida = Picking,
        /// <summary>
        /// Entrega_con_Recogida is only the NonDocumentedPicking bit (0x10), not a combination of
        /// the delivery and picking bits.
        /// </summary>
        Entrega_con_Recogida = NonDocumentedPicking,
        ServicioNoDocumentado = 0x100000,
        Carga = 0x200000,
        Document = 0x400000,
        Assignment = 0x800000,
        PlatformDelivery = 0x1000000,
        Incident = 0x2000000,
        PICK_SERVICE = 0x4000000,
        DELIVER_SERVICE = 0x8000000,
        Impromptu = NonDocumentedDelivery,
        /// <summary>
        /// Express is just the Delivery bit, so a value with Express set cannot be told apart from
        /// one with Delivery set.
        /// </summary>
        Express = Delivery,
        Exchange = 0x40000000,
        /// <summary>
        /// From 0x80000000 on, the values need the long base and the L suffix.
        /// </summary>
        Cataloguing = 0x80000000L,
        DELIVERIES = 0x400000000L,
        PICKINGSPH = 0x800000000L,
        Reexpedition = 0x1000000000L,
        ReexpeditionDevolution = 0x2000000000L,
        Archive = 0x8000000000L,
        StockEntry = 0x10000000000L,
        StockExit = 0x20000000000L,
        Return = 0x40000000000L,
        [StringValue("1", "Entrega")]
        DELIVERY = Delivery,
        [StringValue("2", "Recogida")]
        Pickup = Picking,
        [StringValue("3", "Entrega no documentada")]
        NonDocDelivery = NonDocumentedDelivery,
        [StringValue("4", "Recogida no documentada")]
        NonDocPickup = NonDocumentedPicking,
        /// <summary>
        /// Delevery repeats both the value and the label of Delivery.
        /// </summary>
        [StringValue("1", "Entrega")]
        Delevery = Delivery,
    }
}
