/*
 * Wraps the normalizer geocoder plugin: Init configures the plugin once per instance, and lookups
 * forward the address parts to it. Any exception a lookup throws becomes a returned result instead
 * of reaching the caller.
 */
using Plugin.NormalizerGeocoder;
using Plugin.NormalizerGeocoder.Core.Entities;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Plugins.GpsExtended
{
    public class NormalizerGeocoderProvider : INormalizerGeocoderProvider
    {
        private bool _isInitialized;

        public void Init(string apiKey, int maxRequestDailyLimitAutoFixAddresses)
        {
            // The flag is set only after the plugin's Init returns, so later calls change nothing,
            // even with a different key or limit; if Init throws, the next call tries again.
            if (_isInitialized == false)
            {
                CrossNormalizerGeocoderPlugin.Current.Init(apiKey, maxRequestDailyLimitAutoFixAddresses);
                _isInitialized = true;
            }
        }

        public async Task<NormalizedAddress> GetGeocodeAddressForMobileAsync(string address, string country, string locality, string postalCode)
        {
            try
            {
                return await CrossNormalizerGeocoderPlugin.Current.GeocodeAddressAsync(new OriginalAddress()
                {
                    Id = 99,
                    Address = address,
                    Locality = locality,
                    PostalCode = postalCode,
                    Country = country
                });
            }
            catch (Exception ex)
            {
                // The fallback echoes the caller's input with Id 0, the exception message and
                // Status "1", so callers must check Status instead of catching an exception.
                var normalizedAddress = new NormalizedAddress();
                normalizedAddress.OriginalAddress = new OriginalAddress();
                normalizedAddress.OriginalAddress.Address = address;
                normalizedAddress.OriginalAddress.Country = country;
                normalizedAddress.OriginalAddress.Locality = locality;
                normalizedAddress.OriginalAddress.PostalCode = postalCode;
                normalizedAddress.OriginalAddress.Id = 0;
                normalizedAddress.Message = ex.Message;
                normalizedAddress.Status = "1";
                return normalizedAddress;
            }
        }
    }
}
