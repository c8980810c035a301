namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Implicit values from 0 follow declaration order.
    /// </summary>
    public enum UnconfirmedServicesReturnEnum
    {
        NoReturn,
        ReturnPicked,
        ReturnNotPicked,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Unknown = 3,
        Picked = 4,
        NotNecessary = 5,
        Authorized = 6,
        NotAuthorized = 7,
    }
}
