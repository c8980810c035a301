namespace PelviDor.Mobile.Plugins.Courier.Models
{
    /// <summary>
    /// Why a parcel drop-off is retried: a wrong code or a wrong box size.
    /// </summary>
    public enum RetryReasonEnum
    {
        WrongCode,
        BoxSize
    }
}
