/*
 * Sends forward and reverse geocoding queries over HTTP and turns the JSON reply into a
 * GeocodeResponse of GoogleAddress items. Both public paths build only the query part and share
 * RequestAsync. RequestAsync appends the component filters and the API key, downloads the text and
 * hands the parsed object to ParseResponse. ComponentFilters is read on every request, so changing
 * it affects the next call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.NormalizerGeocoder.Abstractions.Google;
using Plugin.NormalizerGeocoder.Core.Entities;

namespace Plugin.NormalizerGeocoder.Core.Services
{
    /// <summary>
    /// Client of the Google geocoding web service.
    /// </summary>
    public class GoogleGeocoder : IGoogleGeocoder
    {
        #region Consts
        /// <summary>
        /// Plain HTTP, so that the network's proxy setting can take the request to the service.
        /// </summary>
        private const string SERVICE_URL = "http://maps.googleapis.com/maps/api/geocode/json";
        #endregion Consts

        #region Fields
        /// <summary>
        /// One HttpClient is shared by all instances, so its connections are reused across calls
        /// and geocoders.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly string _apiKey;
        #endregion Fields

        #region Constructors
        public GoogleGeocoder(string apiKey)
        {
            _apiKey = apiKey;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Sent with every request as the components parameter.
        /// </summary>
        public IList<GoogleComponentFilter> ComponentFilters { get; set; }
        #endregion Properties

        #region Methods
        public Task<GeocodeResponse<GoogleAddress>> GeocodeAsync(string address)
        {
            return RequestAsync($"address={Uri.EscapeDataString(address ?? string.Empty)}");
        }

        public Task<GeocodeResponse<GoogleAddress>> ReverseGeocodeAsync(Location location)
        {
            return ReverseGeocodeAsync(location.Latitude, location.Longitude);
        }

        public Task<GeocodeResponse<GoogleAddress>> ReverseGeocodeAsync(double latitude, double longitude)
        {
            // The invariant culture writes a dot as the decimal separator: 40.5 and -3.7 give
            // latlng=40.5,-3.7. A culture with decimal commas would give 40,5,-3,7, which no
            // longer splits into two numbers.
            return RequestAsync(string.Format(CultureInfo.InvariantCulture, "latlng={0},{1}", latitude, longitude));
        }

        private async Task<GeocodeResponse<GoogleAddress>> RequestAsync(string query)
        {
            var url = $"{SERVICE_URL}?{query}";
            // Null filters are skipped, and the rest are joined with | into one value that is
            // escaped as a whole, so filters a and b become components=a%7Cb. An empty list adds
            // no components parameter.
            var filters = ComponentFilters?.Where(f => f != null).Select(f => f.ComponentFilter).ToList();
            if (filters != null && filters.Any())
            {
                url += $"&components={Uri.EscapeDataString(string.Join("|", filters))}";
            }
            if (!string.IsNullOrEmpty(_apiKey))
            {
                url += $"&key={Uri.EscapeDataString(_apiKey)}";
            }

            string json;
            try
            {
                // Any failure of the download is rethrown wrapped in GoogleGeocodingException.
                // This includes a network error and a non-success status, which GetStringAsync
                // raises as HttpRequestException.
                json = await _httpClient.GetStringAsync(url).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new GoogleGeocodingException(ex);
            }

            // Parsing is outside the try, so a reply that is not JSON surfaces as the parser's own
            // exception, unwrapped.
            return ParseResponse(JObject.Parse(json));
        }

        private static GeocodeResponse<GoogleAddress> ParseResponse(JObject json)
        {
            var response = new GeocodeResponse<GoogleAddress>
            {
                Status = (string)json["status"],
                Message = (string)json["error_message"]
            };

            // Missing members never throw: no results adds none, missing text fields become null,
            // missing type arrays become empty, and a missing location becomes 0, 0.
            foreach (var result in json["results"] ?? new JArray())
            {
                var location = result["geometry"]?["location"];
                response.Results.Add(new GoogleAddress
                {
                    PlaceId = (string)result["place_id"],
                    FormattedAddress = (string)result["formatted_address"],
                    Types = result["types"]?.ToObject<string[]>() ?? new string[0],
                    Geometry = new GoogleGeometry
                    {
                        Location = new Location((double?)location?["lat"] ?? 0, (double?)location?["lng"] ?? 0),
                        LocationType = (string)result["geometry"]?["location_type"]
                    },
                    Components = (result["address_components"] ?? new JArray()).Select(c => new GoogleAddressComponent
                    {
                        LongName = (string)c["long_name"],
                        ShortName = (string)c["short_name"],
                        Types = c["types"]?.ToObject<string[]>() ?? new string[0]
                    }).ToArray()
                });
            }

            return response;
        }
        #endregion Methods
    }
}
