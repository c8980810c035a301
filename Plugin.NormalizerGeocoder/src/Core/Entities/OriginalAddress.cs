namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// The address as the caller typed it, before any preprocessing.
    /// </summary>
    public class OriginalAddress
    {
        public int Id { get; set; }
        public string Address { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        /// <summary>
        /// Country code, compared with the geocoded address's short country name.
        /// </summary>
        public string Country { get; set; }
    }
}
