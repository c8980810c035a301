/*
 * Geocodes addresses on Android through a GoogleGeocoder and caps the calls per day with a counter
 * kept in shared preferences. One of the Init overloads must run first to create the geocoder.
 * GeocodeAddressAsync then preprocesses the address, sets component filters, consults
 * DailyLimitExceeded, calls Google and hands any non-empty results to postprocessing. Any
 * exception along the way comes back as a NormalizedAddress with the EXCEPTION status instead of
 * being thrown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Plugin.NormalizerGeocoder.Abstractions;
using Plugin.NormalizerGeocoder.Abstractions.Google;
using Plugin.NormalizerGeocoder.Core.Entities;
using Plugin.NormalizerGeocoder.Core.Helpers;
using Plugin.NormalizerGeocoder.Core.Services;

namespace Plugin.NormalizerGeocoder
{
    /// <summary>
    /// Implementation for NormalizerGeocoder
    /// </summary>
    public class NormalizerGeocoderPluginImplementation : NormalizerGeocoderBase, ILimitService, INormalizerGeocoderPlugin
    {
        /// <summary>
        /// Name of the preferences file that holds the last hit date and the hit count under the
        /// two keys below.
        /// </summary>
        private const string SHARED_PREFERENCE_NAME_APP = "NormalizerGeocoderPlugin";
        private const string SHARED_PREFERENCE_NAME_DATE = "NormalizerGeocoderDate";
        private const string SHARED_PREFERENCE_NAME_HITS = "NormalizerGeocoderHits";

        /// <summary>
        /// Each Init replaces the geocoder; the limit and server time keep their current values
        /// unless they are passed in.
        /// </summary>
        public void Init(string apiKey)
        {
            GoogleGeocoder = new GoogleGeocoder(apiKey);
        }

        public void Init(string apiKey, int maxRequestDailyLimit)
        {
            GoogleGeocoder = new GoogleGeocoder(apiKey);
            MaxRequestDailyLimit = maxRequestDailyLimit;
        }

        public void Init(string apiKey, int maxRequestDailyLimit, System.DateTime serverDateTime)
        {
            GoogleGeocoder = new GoogleGeocoder(apiKey);
            MaxRequestDailyLimit = maxRequestDailyLimit;
            ServerDateTime = serverDateTime;
        }

        public async Task<NormalizedAddress> GeocodeAddressAsync(string address, string locality, string postalCode, string country)
        {
            OriginalAddress originalAddress = new OriginalAddress { Address = address, Locality = locality, PostalCode = postalCode, Country = country };
            // Builds an OriginalAddress from the parts and delegates to the other overload.
            return await Task.FromResult(await GeocodeAddressAsync(originalAddress));
        }

        public async Task<NormalizedAddress> GeocodeAddressAsync(OriginalAddress originalAddress)
        {
            NormalizedAddress normalizedAddress = new NormalizedAddress();
            try
            {
            var preProcessedAddressResult = await PreprocessedAddressAsync(originalAddress);

                // The filters use the preprocessed country, postal code and locality, while the
                // text sent to Google below is the original Address.
                GoogleGeocoder.ComponentFilters = new List<GoogleComponentFilter>()
                {
                    new GoogleComponentFilter("country", preProcessedAddressResult.Country),
                    new GoogleComponentFilter("postal_code", preProcessedAddressResult.PostalCode),
                    new GoogleComponentFilter("locality", preProcessedAddressResult.Locality)
                };

                // The limit is checked after preprocessing and before the Google call, so a call
                // that passes counts as one hit whether or not Google then succeeds.
                if (DailyLimitExceeded())
                {
                    string status = AddressStatusType.DAILY_LIMIT.ToString();

                    return new NormalizedAddress()
                    {
                        OriginalAddress = originalAddress,
                        Status = status,
                        Message = status,
                        Result = null
                    };
                }

                var respuestaGoogle = await GoogleGeocoder.GeocodeAsync(originalAddress.Address);

                // With no results, Google's status and message pass through unchanged and Result
                // stays null.
                if (respuestaGoogle.Results.Count == 0)
                {
                    normalizedAddress.Message = respuestaGoogle.Message;
                    normalizedAddress.Status = respuestaGoogle.Status;
                    normalizedAddress.OriginalAddress = originalAddress;
                    normalizedAddress.Result = null;
                }
                else
                {
                    normalizedAddress = await PostprocessedAddressAsync(respuestaGoogle, preProcessedAddressResult);
                }
            }
            catch (System.Exception ex)
            {
                normalizedAddress.Message = ex.Message;
                normalizedAddress.Status = EXCEPTION;
                normalizedAddress.OriginalAddress = originalAddress;
                normalizedAddress.Result = null;
            }

            return await Task.FromResult(normalizedAddress);
        }

        /// <summary>
        /// Counts one hit per call and returns true once the count for the current day has reached
        /// MaxRequestDailyLimit. Both the stored date and the current time go through the same
        /// helper with GeocodeTimeZoneInfo before their calendar days are compared.
        /// </summary>
        public bool DailyLimitExceeded()
        {
            ISharedPreferences preferences = Application.Context.GetSharedPreferences(SHARED_PREFERENCE_NAME_APP, FileCreationMode.Private);
            ISharedPreferencesEditor editor = preferences.Edit();

            var hits = preferences.GetInt(SHARED_PREFERENCE_NAME_HITS, 0);
            var hitDateMade = preferences.GetString(SHARED_PREFERENCE_NAME_DATE, string.Empty);
            // With no stored date the current time is used, so the first call ever takes the
            // same-day branch and, with a positive limit, records hit 1.
            var date = DateTimeHelper.GetDateTimeInPST(string.IsNullOrEmpty(hitDateMade) ? System.DateTime.Now : System.Convert.ToDateTime(hitDateMade), GeocodeTimeZoneInfo);
            var actualDateInHour = DateTimeHelper.GetDateTimeInPST(System.DateTime.Now, GeocodeTimeZoneInfo);
            if (actualDateInHour.Date > date.Date)
            {
                // A new day resets the count to 1, which counts this call, and stores
                // ServerDateTime as the hit date.
                editor.PutString(SHARED_PREFERENCE_NAME_DATE, ServerDateTime.ToString());
                editor.PutInt(SHARED_PREFERENCE_NAME_HITS, 1);
                editor.Apply();
                return false;
            }
            else
            {
                // At the limit nothing is written: with a limit of 3, the fourth call of the day
                // returns true, and so does every later call that day.
                if (hits >= MaxRequestDailyLimit)
                {
                    return true;
                }
                else
                {
                    hits++;
                    editor.PutString(SHARED_PREFERENCE_NAME_DATE, ServerDateTime.ToString());
                    editor.PutInt(SHARED_PREFERENCE_NAME_HITS, hits);
                    editor.Apply();
                    return false;
                }
            }
        }
    }
}
