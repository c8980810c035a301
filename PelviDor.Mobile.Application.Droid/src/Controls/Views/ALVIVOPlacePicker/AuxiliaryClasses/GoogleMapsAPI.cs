/*
 * Calls two Google Maps web services over HTTP, reverse geocoding and nearby place search, for a
 * coordinate and an API key, and turns each JSON reply into a SearchResult. Both methods follow
 * the same flow: build the query URL, send a GET, deserialize the body with Newtonsoft.Json, then
 * overwrite Status with one of the string constants below. Errors are logged and reported through
 * Status instead of being thrown.
 */
using Android.Gms.Maps.Model;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class GoogleMapsAPI : IGoogleMapsAPI
    {
        /// <summary>
        /// These are the values written into SearchResult.Status; any status that the JSON body
        /// carried is replaced by one of them.
        /// </summary>
        public const string STATUS_SUCCESS = "success";
        public const string STATUS_ERROR = "error";
        public const string STATUS_NO_DATA = "no_data";

        /// <summary>
        /// Reverse geocodes a point. Status becomes success when the body deserializes, and error
        /// on a non-success HTTP code, a deserialization exception or any exception from the
        /// request.
        /// </summary>
        public async Task<SearchResult> FindByLocationAsync(LatLng location, string apiKey)
        {
            var rootObject = new SearchResult();

            rootObject.Status = STATUS_NO_DATA;

            try
            {
                var httpClient = new HttpClient();

                // ToString follows the current culture, so under a comma-decimal locale 40.4168
                // prints as 40,4168. The Replace turns it back into 40.4168 before latitude and
                // longitude are joined by a comma, e.g. latlng=40.4168,-3.7038.
                var uri =
                    new Uri(
                        "https://maps.googleapis.com/maps/api/geocode/json?latlng=" +
                        location.Latitude.ToString().Replace(",", ".") + "," + location.Longitude.ToString().Replace(",", ".") +
                        "&key=" + apiKey);

                var response = await httpClient.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var resultDataString = await response.Content.ReadAsStringAsync();


                    try
                    {
                        rootObject = JsonConvert.DeserializeObject<SearchResult>(resultDataString);


                        rootObject.Status = STATUS_SUCCESS;
                    }
                    catch (Exception ex)
                    {
                        rootObject.Status = STATUS_ERROR;

                        LoggingManager.Instance.ErrorAsync(ex);
                    }

                    return rootObject;
                }

                rootObject.Status = STATUS_ERROR;
            }
            catch (Exception e)
            {
                LoggingManager.Instance.ErrorAsync(e);
                rootObject.Status = STATUS_ERROR;
            }

            return rootObject;
        }

        /// <summary>
        /// Same flow as FindByLocationAsync, but against the nearby search endpoint, with a fixed
        /// radius of 1500 meters around the point.
        /// </summary>
        public async Task<SearchResult> SearchNearbyAsync(LatLng location, string apiKey)
        {
            var rootObject = new SearchResult();
            rootObject.Status = STATUS_NO_DATA;

            try
            {
                var httpClient = new HttpClient();

                var uri =
                    new Uri(
                        "https://maps.googleapis.com/maps/api/place/nearbysearch/json?location=" +
                        location.Latitude.ToString().Replace(",", ".") + "," + location.Longitude.ToString().Replace(",", ".") +
                        "&radius=1500&key=" + apiKey);

                var response = await httpClient.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    var resultDataString = await response.Content.ReadAsStringAsync();


                    try
                    {
                        rootObject = JsonConvert.DeserializeObject<SearchResult>(resultDataString);


                        rootObject.Status = STATUS_SUCCESS;

                    }
                    catch (Exception ex)
                    {
                        rootObject.Status = STATUS_ERROR;

                        LoggingManager.Instance.ErrorAsync(ex);
                    }

                    return rootObject;
                }

                rootObject.Status = STATUS_ERROR;
            }
            catch (Exception e)
            {
                LoggingManager.Instance.ErrorAsync(e);
                rootObject.Status = STATUS_ERROR;
            }

            return rootObject;
        }
    }
}
