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
    }
}
