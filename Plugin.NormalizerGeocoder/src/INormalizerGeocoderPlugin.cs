/*
 * Public contract of the plugin. A caller picks an Init overload to set the API key and optional
 * limits, then geocodes either an OriginalAddress or four separate address strings.
 */
using Plugin.NormalizerGeocoder.Core.Entities;
using System.Threading.Tasks;

namespace Plugin.NormalizerGeocoder
{
    public interface INormalizerGeocoderPlugin
    {
        void Init(string apiKey);
        void Init(string apiKey, int maxRequestDailyLimit);
        void Init(string apiKey, int maxRequestDailyLimit, System.DateTime serverDateTime);
        Task<NormalizedAddress> GeocodeAddressAsync(OriginalAddress originalAddress);
        Task<NormalizedAddress> GeocodeAddressAsync(string address, string locality, string postalCode, string country);
    }
}
