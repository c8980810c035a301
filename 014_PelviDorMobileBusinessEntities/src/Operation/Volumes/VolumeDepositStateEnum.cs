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
        DepositFinalized = 3
    }
}
