namespace PelviDor.Mobile.Plugins.Routing.Service
{
    /// <summary>
    /// Why an optimization gave no result.
    /// </summary>
    public class OptimizeError
    {
        public static OptimizeError None { get; } = new OptimizeError(null);

        public OptimizeError(string errorDetails, bool hasCommunicationError = false)
        {
            ErrorDetails = errorDetails;
            HasCommunicationError = hasCommunicationError;
        }

        public bool HasError => !string.IsNullOrEmpty(ErrorDetails);

        /// <summary>
        /// The optimizer could not be reached, so the request was not planned at all.
        /// </summary>
        public bool HasCommunicationError { get; }

        public string ErrorDetails { get; }
    }
}
