namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// The google status of a request
    /// </summary>
    public enum GoogleStatus
    {
        /// <summary>
        /// Error on the service side
        /// </summary>
        Error,
        /// <summary>
        /// Request was ok
        /// </summary>
        Ok,
        /// <summary>
        /// No results were returned
        /// </summary>
        ZeroResults,
        /// <summary>
        /// You are over your quote with the geocoding service
        /// </summary>
        OverQueryLimit,
        /// <summary>
        /// Your request was denied.
        /// </summary>
        RequestDenied,
        /// <summary>
        /// Invalid request, missing address or latlng
        /// </summary>
        InvalidRequest
    }
}
