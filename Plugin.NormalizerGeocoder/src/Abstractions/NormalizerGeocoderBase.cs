/*
 * Holds the state shared by the geocoder: the Google client, a fixed time zone, a server time and
 * a daily request limit that defaults to 2500. It also provides virtual pre- and post-processing
 * steps that delegate to static services, which a subclass can override.
 */
using Plugin.NormalizerGeocoder.Core.Entities;
using Plugin.NormalizerGeocoder.Core.Services;
using System;
using System.Threading.Tasks;

namespace Plugin.NormalizerGeocoder.Abstractions
{
    public class NormalizerGeocoderBase
    {
        #region Consts
        internal const string EXCEPTION = "EXCEPTION";
        #endregion Consts

        #region Properties
        internal GoogleGeocoder GoogleGeocoder { get; set; }
        /// <summary>
        /// This is resolved when the object is constructed. If the system does not know this
        /// time-zone id, FindSystemTimeZoneById throws and construction fails.
        /// </summary>
        internal TimeZoneInfo GeocodeTimeZoneInfo { get; } = TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles");
        internal DateTime ServerDateTime { get; set; } = DateTime.Now;
        internal int MaxRequestDailyLimit { get; set; } = 2500;
        #endregion Properties

        #region Methods
        /// <summary>
        /// Returns a new OriginalAddress instead of changing the input. Address and PostalCode are
        /// fixed using the raw country, not the fixed one.
        /// </summary>
        internal virtual async Task<OriginalAddress> PreprocessedAddressAsync(OriginalAddress addressToClean)
        {
            return await Task.FromResult(new OriginalAddress
            {
                Id = addressToClean.Id,
                Address = PreProcessorAddressService.FixAddress(addressToClean.Address, addressToClean.Country),
                Country = PreProcessorAddressService.FixCountry(addressToClean.Country),
                Locality = PreProcessorAddressService.FixLocality(addressToClean.Locality),
                PostalCode = PreProcessorAddressService.FixPostalCode(addressToClean.Country, addressToClean.PostalCode)
            });        
        }

        internal virtual async Task<NormalizedAddress> PostprocessedAddressAsync(GeocodeResponse<GoogleAddress> geocodeResponse, OriginalAddress originalAddress)
        {
            return await Task.FromResult(PostProcessorAddressService.GetProcessedGeocodeResponse(geocodeResponse, originalAddress));
        }
        #endregion Methods
    }
}
