namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// One result of the Google geocoding service.
    /// </summary>
    public class GoogleAddress
    {
        public string PlaceId { get; set; }
        public string FormattedAddress { get; set; }
        public string[] Types { get; set; } = new string[0];
        public GoogleGeometry Geometry { get; set; }
        public GoogleAddressComponent[] Components { get; set; } = new GoogleAddressComponent[0];
    }

    public class GoogleGeometry
    {
        public Location Location { get; set; }
        /// <summary>
        /// The service's text, for example "ROOFTOP" or "APPROXIMATE".
        /// </summary>
        public string LocationType { get; set; }
    }

    public class GoogleAddressComponent
    {
        public string LongName { get; set; }
        public string ShortName { get; set; }
        public string[] Types { get; set; } = new string[0];
    }
}
