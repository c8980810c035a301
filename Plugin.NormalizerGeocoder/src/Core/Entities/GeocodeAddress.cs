/*
 * Holds one geocoded address as flat fields: its status, place id, formatted text and coordinates,
 * plus the text of each address part from the point of interest down to country and postal code.
 * Status holds the AddressStatusType values that AddressStatusParser.GetStatus returns.
 */
namespace Plugin.NormalizerGeocoder.Core.Entities
{
    /// <summary>
    /// The address chosen among the geocoding results, one field per address component type.
    /// </summary>
    public class GeocodeAddress
    {
        public AddressStatusType Status { get; set; }
        public string PlaceId { get; set; }
        public string FormattedAddress { get; set; }
        /// <summary>
        /// A float keeps about seven significant digits, so a latitude like 40.4167754 is held to
        /// about five decimals, which is roughly a metre.
        /// </summary>
        public float LocationLat { get; set; }
        public float LocationLng { get; set; }
        public string POI { get; set; }
        public string Subpremise { get; set; }
        public string Premise { get; set; }
        public string StreetNumber { get; set; }
        public string Route { get; set; }
        public string Neighborhood { get; set; }
        public string SublocalityLevel1 { get; set; }
        public string Locality { get; set; }
        public string AreaLevel4 { get; set; }
        public string AreaLevel3 { get; set; }
        public string AreaLevel2 { get; set; }
        public string AreaLevel1 { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string PostalCode { get; set; }
        public string PostalCodePrefix { get; set; }
    }
}
