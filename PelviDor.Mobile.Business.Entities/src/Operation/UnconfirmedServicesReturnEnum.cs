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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Unknown = 3,
        Picked = 4,
        NotNecessary = 5,
        Authorized = 6,
        NotAuthorized = 7,
    }
}
