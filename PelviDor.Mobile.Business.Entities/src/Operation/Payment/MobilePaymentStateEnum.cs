namespace PelviDor.Mobile.Business.Entities.Operation.Payment
{
    /// <summary>
    /// Canceled and Confirmed are the final states. NotStarted is 0, so it is the default value.
    /// </summary>
    public enum MobilePaymentStateEnum
    {
        NotStarted = 0, // No se ha iniciado
        Pending, // En proceso
        Canceled, // Estado final cancelada
        Confirmed, // Estado final confirmada

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        OrderConfirmed = Confirmed,
        None = NotStarted,
        Completed = Confirmed,
        Register = 7,
        Success = NotStarted,
        Error = Canceled,
        Complete = Confirmed,
    }
}
