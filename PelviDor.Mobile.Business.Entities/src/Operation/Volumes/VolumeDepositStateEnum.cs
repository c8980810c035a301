namespace PelviDor.Mobile.Business.Entities.Operation.Volumes
{
    /// <summary>
    /// None is 0. Members number upwards from there.
    /// </summary>
    public enum VolumeDepositStateEnum
    {
        None = 0,
        Deposited =1,
        Incident = 2,
        DepositFinalized = 3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        CancelDueToIncident = 4,
        DepositedWithDeliveryAfterFinalize = DepositFinalized,
        NotDeposited = None,
    }
}
