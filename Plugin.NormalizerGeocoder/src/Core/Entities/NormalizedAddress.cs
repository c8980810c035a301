namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// Outcome of one geocoding request: the address asked for, the status name and the geocoded address.
    /// </summary>
    public class NormalizedAddress
    {
        public OriginalAddress OriginalAddress { get; set; }
        /// <summary>
        /// One of the AddressStatusType names, or the service's own status when it returned no results.
        /// </summary>
        public string Status { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// Starts empty so that a status can be set on it before any address is geocoded.
        /// </summary>
        public GeocodeAddress Result { get; set; } = new GeocodeAddress();
    }
}
