/*
 * String keys for Google component filters, held as constants on an empty struct.
 */
namespace Plugin.NormalizerGeocoder.Core.Entities
{
    public struct GoogleComponentFilterType
    {
        public const string AdministrativeArea = "administrative_area";
        public const string PostalCode = "postal_code";
        public const string Country = "country";
        public const string Locality = "locality";
    }
}
