/*
 * Turns a Google geocoding response into a NormalizedAddress for the caller's original address.
 * GetProcessedGeocodeResponse maps the response status and, on OK, has SelectBestLocation pick one
 * result, first by street-level types and then by SelectBestAddressMatch word matching.
 * MustCheckAddress marks a pick that is not rooftop-precise or lacks a street-level component as
 * TO_CHECK. Otherwise GetGeocodeAddress flattens the pick into a GeocodeAddress, and
 * IsValidGeocodeAddress downgrades it to TO_CHECK when its country code differs from the requested
 * country.
 */
using System.Linq;
using Plugin.NormalizerGeocoder.Core.Entities;
using Plugin.NormalizerGeocoder.Core.Helpers;

namespace Plugin.NormalizerGeocoder.Core.Services
{
    internal class PostProcessorAddressService
    {

        #region GetProcessedGeocodeResponse
        internal static NormalizedAddress GetProcessedGeocodeResponse(GeocodeResponse<GoogleAddress> geocodeResponse, OriginalAddress originalAddress)
        {
            var resultado = new NormalizedAddress();
            resultado.OriginalAddress = originalAddress;
            // The raw status string is mapped to AddressStatusType; anything but OK copies the
            // message and status across and skips location selection.
            var status = AddressStatusParser.GetStatus(geocodeResponse.Status);

            if (status != AddressStatusType.OK)
            {
                resultado.Message = geocodeResponse.Message;
                resultado.Status = status.ToString();
                resultado.Result.Status = status;
            }
            else
            {
                var resultBestLocation = SelectBestLocation(geocodeResponse, originalAddress.Address);
                // An imprecise pick sets only the TO_CHECK status and fills no address fields from
                // the response.
                if (MustCheckAddress(resultBestLocation))
                {
                    resultado.Status = AddressStatusType.TO_CHECK.ToString();
                }
                else
                {
                    resultado.Result = GetGeocodeAddress(resultBestLocation);

                    // The country check runs twice with the same inputs, so Result.Status and the
                    // top-level Status always agree: OK when the country code matches, TO_CHECK
                    // otherwise.
                    resultado.Result.Status = IsValidGeocodeAddress(originalAddress, resultado.Result) ? status : AddressStatusType.TO_CHECK;

                    resultado.Status = IsValidGeocodeAddress(originalAddress, resultado.Result) ?
                                                                   status.ToString() : AddressStatusType.TO_CHECK.ToString();   
                }                                                
            }
            return resultado;
        }
        #endregion



        #region GetGeocodeAddress
        private static GeocodeAddress GetGeocodeAddress(GoogleAddress resultBestLocation)
        {
            var geocodeAddress = new GeocodeAddress();

            geocodeAddress.PlaceId = resultBestLocation.PlaceId;
            geocodeAddress.FormattedAddress = resultBestLocation.FormattedAddress;
            // Coordinates are narrowed to float, which keeps about seven significant digits.
            geocodeAddress.LocationLat = System.Convert.ToSingle(resultBestLocation.Geometry.Location.Latitude);
            geocodeAddress.LocationLng = System.Convert.ToSingle(resultBestLocation.Geometry.Location.Longitude);

            // Every type of every component is tested, so a component with several known types
            // fills several fields, and a later component with the same type overwrites an earlier
            // one.
            foreach (GoogleAddressComponent item in resultBestLocation.Components)
            {
                foreach (string type in item.Types)
                {
                    switch (type)
                    {
                        case "point_of_interest":
                            geocodeAddress.POI = item.LongName;
                            break;
                        case "subpremise":
                            geocodeAddress.Subpremise = item.LongName;
                            break;
                        case "premise":
                            geocodeAddress.Premise = item.LongName;
                            break;
                        case "street_number":
                            geocodeAddress.StreetNumber = item.LongName;
                            break;
                        case "route":
                            geocodeAddress.Route = item.LongName;
                            break;
                        case "neighborhood":
                            geocodeAddress.Neighborhood = item.LongName;
                            break;
                        case "sublocality_level_1":
                            geocodeAddress.SublocalityLevel1 = item.LongName;
                            break;
                        case "locality":
                            geocodeAddress.Locality = item.LongName;
                            break;
                        case "administrative_area_level_4":
                            geocodeAddress.AreaLevel4 = item.LongName;
                            break;
                        case "administrative_area_level_3":
                            geocodeAddress.AreaLevel3 = item.LongName;
                            break;
                        case "administrative_area_level_2":
                            geocodeAddress.AreaLevel2 = item.LongName;
                            break;
                        case "administrative_area_level_1":
                            geocodeAddress.AreaLevel1 = item.LongName;
                            break;
                        case "country":
                            geocodeAddress.Country = item.LongName;
                            // Country alone also keeps its short name, which IsValidGeocodeAddress
                            // compares with the requested country.
                            geocodeAddress.CountryCode = item.ShortName;
                            break;
                        case "postal_code":
                            geocodeAddress.PostalCode = item.LongName;
                            break;
                        case "postal_code_prefix":
                            geocodeAddress.PostalCodePrefix = item.LongName;
                            break;
                    }
                }
            }

            return geocodeAddress;
        }
        #endregion

        #region MustCheckAddress
        private static bool MustCheckAddress(GoogleAddress resultBestLocation)
        {
            // Any location type other than ROOFTOP always needs checking.
            if (resultBestLocation.Geometry.LocationType != "ROOFTOP")
            {
                return true;
            }

            // Takes the first component, in component order, that has one of the listed
            // street-level or place types; only that component's long name is tested.
            var resultadoPuntoAdicional = resultBestLocation.Components.Cast<GoogleAddressComponent>()
                                .SelectMany(x => x.Types.Cast<string>(), (x, type) => new { ac = x, type })
                                .Where(d => d.type == "point_of_interest" || d.type == "premise" || d.type == "street_address" || d.type == "route" || d.type == "neighborhood")
                                .Select(d => d.ac.LongName).FirstOrDefault();

            // No such component, or an empty long name on the first one found, means the location
            // must be checked.
            if (string.IsNullOrEmpty(resultadoPuntoAdicional))
            {
                return true;
            }


            return false;
        }
        #endregion

        #region SelectBestLocation
        private static GoogleAddress SelectBestLocation(GeocodeResponse<GoogleAddress> geocodeResponse, string address)
        {
            // Results must hold at least one entry; the first one is the starting pick.
            var resultBestLocation = geocodeResponse.Results[0];
            //DEFAULT BEST RESULT 
            if (geocodeResponse.Results.Count() > 1)
            {
                foreach (var itemResult in geocodeResponse.Results.Skip(1))
                {
                    // Only later results typed street_address or route can replace the pick; all
                    // others are ignored.
                    if (itemResult.Types.Contains("street_address") || itemResult.Types.Contains("route"))
                    {
                        // A street-level candidate always beats a pick that has neither type;
                        // between two street-level results, the word comparison decides.
                        if (!resultBestLocation.Types.Contains("route") && !resultBestLocation.Types.Contains("street_address"))
                        {
                            resultBestLocation = itemResult;
                        }
                        else
                        {
                            // The winner carries forward, so with street-level results A, B and C
                            // the comparisons run A against B, then that winner against C.
                            resultBestLocation = SelectBestAddressMatch(address, resultBestLocation, itemResult);
                        }
                    }
                }
            }

            return resultBestLocation;
        }
        #endregion

        #region SelectBestAddressMatch
        private static GoogleAddress SelectBestAddressMatch(string address, GoogleAddress best, GoogleAddress itemResult)
        {
            // The address is expected as words joined by '+', e.g. "Main+St+5" gives three words;
            // each word is matched case-sensitively as a substring of each formatted address.
            var addressWords = address.Split('+');
            var bestItems = 0;
            var current = 0;

            foreach(var addressWord in addressWords)
            {
                if (best.FormattedAddress.Contains(addressWord)) { bestItems++; }
                if (itemResult.FormattedAddress.Contains(addressWord)) { current++; }
            }

            // The candidate matching more words wins: "Main St 5, Town" matches 3 words and beats
            // "Main St, Town", which matches 2.
            if (bestItems != current)
            {
                return bestItems < current ? itemResult : best;
            }
            else
            {
                // On a tie the shorter formatted address wins, and equal lengths favour the newer
                // candidate.
                return best.FormattedAddress.Length >= itemResult.FormattedAddress.Length ? itemResult : best;
            }
        }
        #endregion


        #region isValidGeocodeAddress
        private static bool IsValidGeocodeAddress(OriginalAddress originalAddress, GeocodeAddress geocodeAddress)
        {
            var valid = false;

            // The requested Country must be non-null and is compared exactly with the short
            // country code, e.g. "FR" matches "FR" but not "fr" or "France".
            if (originalAddress.Country.Equals(geocodeAddress.CountryCode))
            {
                valid = true;
            }

            return valid;
        }
        #endregion
    }
}
