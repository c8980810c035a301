using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The first StringValue is the one-letter code and the second the label. None has both empty,
    /// so it maps to an empty code.
    /// </summary>
    public enum ServiceConfirmationTypeEnum
    {
        [StringValue("", "")]
        None,
        [StringValue("N","Sin Confirmación")]
        NoConfirmation,
        [StringValue("S", "Confirmación de Entrega")]
        DeliveryConfirmation,
        [StringValue("R", "Confirmación de Recogida")]
        PickingConfirmation,
        [StringValue("X", "Confirmación de Recogida y Entrega")]
        ConfirmBoth,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NoConfirmado = NoConfirmation,
        ConfirmedByMessage = DeliveryConfirmation,
        RefusedByMessage = 7,
        UndeliveredOrPickingWithLabelConfirmationAndCompletedState = 8,
        UndeliveredOrPickingWithInPersonConfirmationAndCompletedState = 9,
        OP = 10,
    }
}
