using System.Threading.Tasks;
using Plugin.NormalizerGeocoder.Core.Entities;

namespace Plugin.NormalizerGeocoder.Core.Services
{
    /// <summary>
    /// Interface for geocoding and reverse geocoding a point to a set of addresses that match the criteria.
    /// </summary>
    public interface IGoogleGeocoder
    {
        /// <summary>
        /// Geocodes an address. The address is used by Google Maps to provide coordinates. It need not be a full
        /// address and can be just partial. For example, these are all valid addresses components:
        ///  - 1200, el camino real, menlo park, ca
        ///  - menlo park, ca
        ///  - ca
        /// </summary>
        /// <param name="address">The address to geocode. This does not have to be a complete address - See remarks for examples.</param>
        /// <returns>GeocodeResponse</returns>
        Task<GeocodeResponse<GoogleAddress>> GeocodeAsync(string address);
        /// <summary>
        /// Reverse geocodes a coordinate. The coordinate indicates a point on the map that Google uses to retrieve closest addresses as well 
        /// as useful information about that point.
        /// </summary>
        /// <param name="location">The coordinate to reverse geocode</param>
        /// <returns>GeocodeResponse</returns>
        Task<GeocodeResponse<GoogleAddress>> ReverseGeocodeAsync(Location location);
        /// <summary>
        /// Reverse geocodes a coordinate. The coordinate indicates a point on the map that Google uses to retrieve closest addresses as well 
        /// as useful information about that point.
        /// </summary>
        /// <param name="latitude">The latitude of the coordinate to reverse geocode</param>
        /// <param name="longitude">The longitude of the coordinate to reverse geocode</param>
        /// <returns>GeocodeResponse</returns>
        Task<GeocodeResponse<GoogleAddress>> ReverseGeocodeAsync(double latitude, double longitude);
    }
}
