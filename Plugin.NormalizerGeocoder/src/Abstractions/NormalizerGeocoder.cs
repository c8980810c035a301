/*
 * Geocodes one address through Google: it cleans the address parts, limits the Google query by
 * country, postal code and locality, sends the address text, then post-processes any matches into
 * a NormalizedAddress. An Init overload must run first, because only Init creates the
 * GoogleGeocoder that the lookup uses. Failures, empty results and a reached daily limit are all
 * returned as a NormalizedAddress with a status, a message and no Result.
 */
using Plugin.NormalizerGeocoder.Core.Entities;
using Plugin.NormalizerGeocoder.Core.Services;
using System;
using System.Threading.Tasks;

namespace Plugin.NormalizerGeocoder.Abstractions
{
    public class NormalizerGeocoder : NormalizerGeocoderBase, INormalizerGeocoderPlugin
    {
        #region Methods
        /// <summary>
        /// Sets only the geocoder, so MaxRequestDailyLimit stays at 2500 and ServerDateTime keeps
        /// the time the object was built.
        /// </summary>
        public void Init(string apiKey)
        {
            base.GoogleGeocoder = new GoogleGeocoder(apiKey);
        }

        public void Init(string apiKey, int maxRequestDailyLimit)
        {
            base.GoogleGeocoder = new GoogleGeocoder(apiKey);
            base.MaxRequestDailyLimit = maxRequestDailyLimit;
        }
            
        /// <summary>
        /// Works like the two-argument overload and also replaces ServerDateTime with the caller's
        /// value.
        /// </summary>
        public void Init(string apiKey, int maxRequestDailyLimit, DateTime serverDateTime)
        {
            base.GoogleGeocoder = new GoogleGeocoder(apiKey);
            base.MaxRequestDailyLimit = maxRequestDailyLimit;
            base.ServerDateTime = serverDateTime;
        }

        public async Task<NormalizedAddress> GeocodeAddressAsync(string address, string locality, string postalCode, string country)
        {
            // Id is not set here, so a result from this overload carries no caller Id.
            var originalAddress = new OriginalAddress
            {
                Address = address,
                Locality = locality,
                PostalCode = postalCode,
                Country = country
            };
            return await Task.FromResult(await GeocodeAddressAsync(originalAddress));
        }

        public async Task<NormalizedAddress> GeocodeAddressAsync(OriginalAddress originalAddress)
        {
            var result = new NormalizedAddress();
            try
            {
                // The cleaned copy feeds the component filters and post-processing, while
                // originalAddress itself is kept for error and empty results.
                var preProcessedAddressResult = await PreprocessedAddressAsync(originalAddress);
         
                // The filters are stored on the shared GoogleGeocoder instance, so they apply to
                // the next GeocodeAsync call made through it.
                this.GoogleGeocoder.ComponentFilters = new System.Collections.Generic.List<Plugin.NormalizerGeocoder.Abstractions.Google.GoogleComponentFilter>
                {
                    new Plugin.NormalizerGeocoder.Abstractions.Google.GoogleComponentFilter("country",  preProcessedAddressResult.Country),
                    new Plugin.NormalizerGeocoder.Abstractions.Google.GoogleComponentFilter("postal_code",  preProcessedAddressResult.PostalCode),
                    new Plugin.NormalizerGeocoder.Abstractions.Google.GoogleComponentFilter("locality",  preProcessedAddressResult.Locality)
                };
                // The limit is checked before the remote call, so a limited request never reaches
                // Google. Because DailyLimitExceeded returns false, this branch is not taken.
                if (DailyLimitExceeded())
                {
                    var dailyLimit = AddressStatusType.DAILY_LIMIT.ToString();
                    return new NormalizedAddress
                    {
                        OriginalAddress = originalAddress,
                        Status = dailyLimit,
                        Message = dailyLimit,
                        Result = null,
                    };
                }
                var response = await this.GoogleGeocoder.GeocodeAsync(originalAddress.Address);



                // When Google returns no matches, its status and message are passed through
                // unchanged and post-processing is skipped.
                if (response.Results.Count == 0)
                {
                    result.Message = response.Message;
                    result.Status = response.Status;
                    result.OriginalAddress = originalAddress;
                    result.Result = null;
                }
                else
                    result = await PostprocessedAddressAsync(response, preProcessedAddressResult);

            }
            catch (Exception ex)
            {
                // Every failure ends here and is returned rather than thrown, including a null
                // GoogleGeocoder when no Init ran.
                result.Message = ex.Message;
                result.Status = EXCEPTION;
                result.OriginalAddress = originalAddress;
                result.Result = null;
            }
            return await Task.FromResult(result);
        }

        /// Currently it is always false (no limit daily exceeded).
        public bool DailyLimitExceeded()
        {
            return false;
        }
        #endregion Methods
    }
}
