namespace PelviDor.Mobile.Plugins.Courier.Common
{
    public enum ResponseStatusEnum
    {
        Error,

        Success,
        
        /// <summary>
        /// Separate from Error, so a cancelled call is not reported as a failure.
        /// </summary>
        Cancelled
    }

    public enum ErrorTypeEnum
    {
        Exception,

        CommunicationError,

        ApiError
    }
}
