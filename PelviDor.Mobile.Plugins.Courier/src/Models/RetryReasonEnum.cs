namespace PelviDor.Mobile.Plugins.Courier.Models
{
    /// <summary>
    /// Why a parcel drop-off is retried: a wrong code or a wrong box size.
    /// </summary>
    public enum RetryReasonEnum
    {
        WrongCode,
        BoxSize,

        // Names 012 uses for these reasons: the door did not open, the parcel does not fit.
        UnlockFailed = WrongCode,
        WrongContent = BoxSize
    }
}
