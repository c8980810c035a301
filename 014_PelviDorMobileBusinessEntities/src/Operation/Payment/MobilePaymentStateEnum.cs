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
        Confirmed // Estado final confirmada
    }
}
