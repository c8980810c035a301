namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Implicit values from 0 follow declaration order.
    /// </summary>
    public enum UnconfirmedServicesReturnEnum
    {
        NoReturn,
        ReturnPicked,
        ReturnNotPicked
    }
}
