namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are fixed integers from 0 to 3.
    /// </summary>
    public enum ExecutionModeEnum
    {
        Default = 0, // No hay empty porque ya tengo la propiedad AllowMancipio
        Online = 1,
        Confirmation = 2,
        UndocumentedAllowed = 3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Normal = 4,
        Manual = Confirmation,
        Delivery = Confirmation,
        ConfirmDeliveryOrder = Confirmation,
        OrdinaryService = 8,
        ReadOnly = 9,
        Express = 10,
        Volume = 11,
    }
}
