/*
 * Contract for an address geocoder initialised with an API key and a daily limit, which then
 * returns normalised addresses.
 */
using System.Threading.Tasks;
using Plugin.NormalizerGeocoder.Core.Entities;

namespace PelviDor.Mobile.Plugins.GpsExtended
{
    public interface INormalizerGeocoderProvider
    {
        void Init(string apiKey, int maxRequestDailyLimitAutoFixAddresses);

        Task<NormalizedAddress> GetGeocodeAddressForMobileAsync(string address, string country, string locality, string postalCode);
    }
}
