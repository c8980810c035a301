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
    }
}
