namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Values run from 1 to 7.
    /// </summary>
    public enum OperationStateEnum
    {
        Waiting = 1,
        Transfered = 2,
        Confirmed = 3,
        Received = 4,
        Processing = 5,
        Processed = 6,
        ErrorProcessing = 7,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Pending = 8,
        Idle = 9,
    }
}
