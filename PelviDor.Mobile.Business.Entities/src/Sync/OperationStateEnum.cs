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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Pending = 8,
        Idle = 9,
    }
}
