namespace PelviDor.Mobile.Plugins.Courier.Common
{
    public enum ResponseStatusEnum
    {
        Error,

        Success,
        
        /// <summary>
        /// Separate from Error, so a cancelled call is not reported as a failure.
        /// </summary>
        Cancelled,

        // Name 012 uses for Success.
        Successful = Success
    }

    public enum ErrorTypeEnum
    {
        Exception,

        CommunicationError,

        ApiError,

        // Name 012 uses for ApiError.
        Api = ApiError
    }
}
