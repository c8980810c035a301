/*
 * Tests NormalizerGeocoder, which cleans an address before geocoding and then picks and grades a
 * geocoder result, as well as the plugin's daily request limit. A cleaned address is passed as the
 * reference when results are post-processed, so the country and fields of the request are compared
 * with each result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.NormalizerGeocoder;
using Plugin.NormalizerGeocoder.Abstractions;
using Plugin.NormalizerGeocoder.Core.Entities;
using Xunit;

namespace Plugins.Tests
{
    [Collection("Mvx")]
    public class NormalizerGeocoderTests
    {
        /// <summary>
        /// Builds one geocoder result at a fixed Barcelona location with a street number, route,
        /// country and postal code. Only the formatted text, the location type, the country code
        /// and the result types vary.
        /// </summary>
        private static GoogleAddress Address(string formatted, string locationType, string countryCode, params string[] types)
        {
            return new GoogleAddress
            {
                PlaceId = "place-" + formatted.Length,
                FormattedAddress = formatted,
                Types = types,
                Geometry = new GoogleGeometry { Location = new Location(41.3851, 2.1734), LocationType = locationType },
                Components = new[]
                {
                    new GoogleAddressComponent { LongName = "5", ShortName = "5", Types = new[] { "street_number" } },
                    new GoogleAddressComponent { LongName = "Carrer Major", ShortName = "C. Major", Types = new[] { "route" } },
                    new GoogleAddressComponent { LongName = "Spain", ShortName = countryCode, Types = new[] { "country", "political" } },
                    new GoogleAddressComponent { LongName = "08001", ShortName = "08001", Types = new[] { "postal_code" } }
                }
            };
        }

        /// <summary>
        /// Runs the full path: clean a fixed address, wrap the given results in an "OK" response,
        /// then post-process them against the cleaned address.
        /// </summary>
        private static async Task<NormalizedAddress> NormalizeAsync(params GoogleAddress[] results)
        {
            var geocoder = new NormalizerGeocoder();
            var original = new OriginalAddress { Id = 7, Address = "Carrer Major, 5", Locality = "  Barcelona ", PostalCode = "8001", Country = "es" };
            var cleaned = await geocoder.PreprocessedAddressAsync(original);
            var response = new GeocodeResponse<GoogleAddress> { Status = "OK", Results = new List<GoogleAddress>(results) };
            return await geocoder.PostprocessedAddressAsync(response, cleaned);
        }

        [Fact]
        public async Task Address_is_cleaned_before_geocoding()
        {
            // Slashes and commas are dropped and spaces become '+' ("C/ Major, 5" gives
            // "C+Major+5"). The locality is trimmed and its inner spaces collapsed. The postal
            // code loses its space and is padded to five digits ("8 001" gives "08001"). The
            // country is trimmed and upper-cased. The Id is kept.
            var cleaned = await new NormalizerGeocoder().PreprocessedAddressAsync(
                new OriginalAddress { Id = 7, Address = "C/ Major, 5", Locality = "  Sant  Cugat ", PostalCode = "8 001", Country = " es" });

            Assert.Equal(7, cleaned.Id);
            Assert.Equal("C+Major+5", cleaned.Address);
            Assert.Equal("Sant Cugat", cleaned.Locality);
            Assert.Equal("08001", cleaned.PostalCode);
            Assert.Equal("ES", cleaned.Country);
        }

        [Fact]
        public async Task Rooftop_street_result_in_the_same_country_is_ok()
        {
            // The first result is only an approximate locality. The ROOFTOP street address in the
            // same country is the one chosen, and its components and latitude are copied out.
            var normalized = await NormalizeAsync(
                Address("Barcelona, Spain", "APPROXIMATE", "ES", "locality"),
                Address("Carrer Major, 5, 08001 Barcelona, Spain", "ROOFTOP", "ES", "street_address"));

            Assert.Equal("OK", normalized.Status);
            Assert.Equal(AddressStatusType.OK, normalized.Result.Status);
            Assert.Equal("Carrer Major", normalized.Result.Route);
            Assert.Equal("5", normalized.Result.StreetNumber);
            Assert.Equal("08001", normalized.Result.PostalCode);
            Assert.Equal(41.3851f, normalized.Result.LocationLat);
        }

        [Fact]
        public async Task Imprecise_or_foreign_results_are_left_to_check()
        {
            // A street-level result with only a geometric-centre location is not precise enough,
            // so it is marked TO_CHECK.
            Assert.Equal("TO_CHECK", (await NormalizeAsync(Address("Carrer Major, Barcelona", "GEOMETRIC_CENTER", "ES", "route"))).Status);

            // A rooftop result in Andorra (AD) for an address sent as ES is also marked TO_CHECK,
            // both on the whole response and on the result.
            var foreign = await NormalizeAsync(Address("Carrer Major, 5, Andorra", "ROOFTOP", "AD", "street_address"));
            Assert.Equal("TO_CHECK", foreign.Status);
            Assert.Equal(AddressStatusType.TO_CHECK, foreign.Result.Status);
        }

        [Fact]
        public async Task Daily_limit_allows_that_many_requests_and_then_refuses_without_asking_the_service()
        {
            // Gives each run its own empty data directory, so the plugin starts with no requests
            // counted.
            Android.App.ActivityThread.Current.DataDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "plugins-tests-" + System.Guid.NewGuid().ToString("N"));

            var geocoder = new NormalizerGeocoderPluginImplementation();
            // With a limit of 2, each DailyLimitExceeded call counts as one request: the first two
            // calls are allowed and the third is refused.
            geocoder.Init("key", 2);
            Assert.False(geocoder.DailyLimitExceeded());
            Assert.False(geocoder.DailyLimitExceeded());
            Assert.True(geocoder.DailyLimitExceeded());

            // Once the limit is used up, the geocode call returns a DAILY_LIMIT status with no
            // result and does not ask the service.
            var refused = await geocoder.GeocodeAddressAsync("Carrer Major, 5", "Barcelona", "08001", "ES");
            Assert.Equal("DAILY_LIMIT", refused.Status);
            Assert.Null(refused.Result);
        }

        [Fact]
        public async Task Gps_status_plugin_hands_the_app_a_geocoder_that_keeps_to_the_daily_limit()
        {
            Android.App.ActivityThread.Current.DataDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "plugins-tests-" + System.Guid.NewGuid().ToString("N"));
            // The container is reset before the GPS status plugin is loaded, so the provider
            // resolved below is the one this plugin registers.
            MvvmCross.Base.MvxSingleton.ClearAllSingletons();
            MvvmCross.IoC.MvxIoCProvider.Initialize();
            new MvvmCross.Plugin.MvxPluginManager(null).EnsurePluginLoaded<PelviDor.Plugins.GpsStatus.Platforms.Android.Plugin>();

            var provider = MvvmCross.Mvx.IoCProvider.Resolve<PelviDor.Mobile.Plugins.GpsExtended.INormalizerGeocoderProvider>();
            // A limit of zero makes the very first request exceed it. The original address is
            // still returned with the refusal.
            provider.Init("key", 0);
            var normalized = await provider.GetGeocodeAddressForMobileAsync("Carrer Major, 5", "ES", "Barcelona", "08001");

            Assert.Equal("DAILY_LIMIT", normalized.Status);
            Assert.Equal("Carrer Major, 5", normalized.OriginalAddress.Address);
        }

        [Fact]
        public async Task Service_status_other_than_ok_is_passed_on()
        {
            var geocoder = new NormalizerGeocoder();
            // A service status other than OK is mapped to the plugin's own status
            // (OVER_QUERY_LIMIT becomes USAGE_LIMIT), and the service message is passed on
            // unchanged.
            var response = new GeocodeResponse<GoogleAddress> { Status = "OVER_QUERY_LIMIT", Message = "quota" };
            var normalized = await geocoder.PostprocessedAddressAsync(response, new OriginalAddress { Country = "ES" });

            Assert.Equal("USAGE_LIMIT", normalized.Status);
            Assert.Equal("quota", normalized.Message);
        }
    }
}
