/*
 * Looks up places through the web search service behind IGoogleMapsAPI, using the stored API key,
 * and rebuilds each raw result as a Places SDK Place. Every result first goes through
 * MapToCustomPlace, which collects its photos, types, coordinates, address and name, and then
 * through Place.Builder. The nearby search wraps the places in a PlacePickerResult with a status,
 * while the lookup by location keeps only the first place. Photo requests go through the
 * IPlacesClient, and listeners deliver the result to the given ImageView. The three fields are set
 * only by the constructor and are read by every call.
 */
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Google.Places;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    /// <summary>
    /// Turns the web service results into Places SDK Place objects and requests place photos.
    /// </summary>
    public class PlaceRepository : IPlaceRepositoryInterface
    {
        /// <summary>
        /// Used only by GetPlacePhoto to start photo fetches.
        /// </summary>
        private IPlacesClient _placesClient;
        private IGoogleMapsAPI _googleMapsAPI;
        /// <summary>
        /// Passed unchanged to both web searches.
        /// </summary>
        private string _apiKey;

        public PlaceRepository(
            IPlacesClient googleClient,
            IGoogleMapsAPI googleMapsAPI,
            string apiKey)
        {
            _placesClient = googleClient;
            _googleMapsAPI = googleMapsAPI;
            _apiKey = apiKey;
        }

        public List<Place> GetNearbyPlaces()
        {
            return null;
        }
        /// <summary>
        /// A null response or null results gives ERROR. Zero results give NO_DATA with an empty
        /// list.
        /// </summary>
        public async Task<PlacePickerResult> GetNearbyPlacesAsync(LatLng location)
        {
            // The defaults mean callers always get a non-null list, even when the search finds
            // nothing.
            var placePickerResult = new PlacePickerResult();
            placePickerResult.Places = new List<Place>();
            placePickerResult.Status = PlacePickerStatusEnum.NO_DATA;

            List<Place> places = new List<Place>();
            List<CustomPlace> customPlaces = new List<CustomPlace>();

            // Exceptions from the search are not caught here, so they reach the awaiting caller.
            var searchResult = await _googleMapsAPI.SearchNearbyAsync(location, _apiKey);

            if (searchResult != null && searchResult.Results != null)
            {
                foreach (var simplePlace in searchResult.Results)
                {
                    // All results are mapped before any Place is built, so a result that fails to
                    // map stops the whole method.
                    customPlaces.Add(MapToCustomPlace(simplePlace));
                }

                foreach (var customPlace in customPlaces)
                {
                    // Each CustomPlace is copied into a Place built by the SDK.
                    Place.Builder placeBuilder = Place.InvokeBuilder();
                    placeBuilder.SetAddress(customPlace.PlaceAddress);
                    placeBuilder.SetId(customPlace.PlaceId);
                    placeBuilder.SetLatLng(customPlace.PlaceLatLng);
                    placeBuilder.SetName(customPlace.PlaceName);
                    placeBuilder.SetPhotoMetadatas(customPlace.PlacePhotos);
                    placeBuilder.SetTypes(customPlace.PlaceTypes);

                    Place place = placeBuilder.Build();

                    places.Add(place);
                }

                // The list has one place per search result, so this checks whether the search
                // returned any results.
                if (places.Count() > 0)
                {
                    placePickerResult.Status = PlacePickerStatusEnum.SUCCESS;
                    placePickerResult.Places = places;
                }
            }
            else
            {
                placePickerResult.Status = PlacePickerStatusEnum.ERROR;
            }

            return placePickerResult;
        }

        /// <summary>
        /// A photo that fails to build is logged and skipped. Types are kept only when their
        /// uppercased name matches a Place.Type name.
        /// </summary>
        private CustomPlace MapToCustomPlace(SimplePlace place)
        {
            var photoMetaDataList = new List<PhotoMetadata>();

            foreach (var photo in place.Photos)
            {
                try
                {
                    // The attribution strings are joined with ", ", so ["a", "b"] gives "a, b".
                    // The try is per photo, so a failure drops only that photo and not the place.
                    var photoMetaData = new PhotoMetadataBuilder()
                        .A(photo.Photo_Reference)
                        .SetAttributions(string.Join(", ", photo.Html_Attributions))
                        .SetHeight(photo.Height)
                        .SetWidth(photo.Width)
                        .Build();

                    photoMetaDataList.Add(photoMetaData);
                }
                catch (Exception e)
                {
                    // The log call is not awaited, so the loop goes on at once.
                    LoggingManager.Instance.ErrorAsync(e);
                }
            }

            var placeTypes = new List<Place.Type>();
            // Each input type is compared with every Place.Type name. For example, "bakery"
            // uppercased with en-US rules gives "BAKERY", which matches Place.Type.BAKERY. Strings
            // with no match are dropped, and repeated strings are added more than once.
            foreach (var type in place.Types)
            {
                // The full Values() array is read again for every input type.
                foreach (Place.Type placeType in Place.Type.Values().ToList())
                {
                    if (placeType.Name() == type.ToUpper(new CultureInfo("en-US", false)))
                    {
                        placeTypes.Add(placeType);
                    }
                }
            }

            // This assumes Geometry and Location are present in every result.
            var location = new LatLng(place.Geometry.Location.Lat, place.Geometry.Location.Lng);
            // The formatted address is preferred, with the vicinity as a fallback.
            var placeAddress = !string.IsNullOrEmpty(place.Formatted_Address) ? place.Formatted_Address : place.Vicinity;
            // The name is built after the address because the address is its fallback.
            var placeName = BuildPlaceName(place.Name, placeAddress);

            var finalPlace = new CustomPlace()
            {
                PlaceAddress = placeAddress,
                PlaceId = place.PlaceId,
                PlaceName = placeName,
                PlacePhotos = photoMetaDataList,
                PlaceTypes = placeTypes,
                PlaceLatLng = location
            };

            return finalPlace;
        }

        /// <summary>
        /// Without a name, the text before the first comma of the address is used, e.g. "Calle
        /// Mayor 1, Madrid" gives "Calle Mayor 1". On a null address it returns an empty string.
        /// </summary>
        private string BuildPlaceName(string originalName, string address)
        {
            try
            {
                // An empty name counts as missing, just like null.
                if (!string.IsNullOrEmpty(originalName))
                {
                    return originalName;
                }
                else
                {
                    // An address with no comma is returned whole.
                    return address.Split(",").First();
                }
            }
            catch (Exception e)
            {
                LoggingManager.Instance.ErrorAsync(e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns only the first result, or null when there is none.
        /// </summary>
        public async Task<Place> GetPlaceByLocationAsync(LatLng location)
        {
            List<CustomPlace> customPlaces = new List<CustomPlace>();

            // Uses the location lookup rather than the nearby search, with the same key.
            var searchResult = await _googleMapsAPI.FindByLocationAsync(location, _apiKey);

            if (searchResult != null && searchResult.Results != null)
            {
                foreach (var simplePlace in searchResult.Results)
                {
                    // Every result is mapped even though only the first becomes a Place.
                    customPlaces.Add(MapToCustomPlace(simplePlace));
                }

                foreach (var customPlace in customPlaces)
                {
                    Place.Builder placeBuilder = Place.InvokeBuilder();
                    placeBuilder.SetAddress(customPlace.PlaceAddress);
                    placeBuilder.SetId(customPlace.PlaceId);
                    placeBuilder.SetLatLng(customPlace.PlaceLatLng);
                    placeBuilder.SetName(customPlace.PlaceName);
                    placeBuilder.SetPhotoMetadatas(customPlace.PlacePhotos);
                    placeBuilder.SetTypes(customPlace.PlaceTypes);

                    Place place = placeBuilder.Build();

                    // Returning inside the loop ends the method on its first pass.
                    return place;
                }
            }

            // Reached when the response is null, its results are null, or the results are empty.
            return null;
        }

        /// <summary>
        /// Asynchronous: the listeners update the image view later, and the return value is always
        /// null.
        /// </summary>
        public Bitmap GetPlacePhoto(PhotoMetadata photoMetadata, ImageView photoImageView)
        {
            // The photo is limited to 640 by 320, the same size as the static map. The SDK builder
            // needs boxed Java integers for these limits.
            FetchPhotoRequest request = FetchPhotoRequest.InvokeBuilder(photoMetadata)
                            .SetMaxWidth(new Java.Lang.Integer(640))
                            .SetMaxHeight(new Java.Lang.Integer(320))
                            .Build();

            try
            {
                FetchPhotoSuccessListener PhotoSuccessListener = new FetchPhotoSuccessListener();
                FetchPhotoFailureListener PhotoFailureListener = new FetchPhotoFailureListener();

                // Both listeners get the same view, so either outcome updates that one view.
                PhotoFailureListener.SetImageView(photoImageView);
                PhotoSuccessListener.SetImageView(photoImageView);

                // The catch below only covers starting the request. A fetch that fails later is
                // reported to the failure listener instead.
                _placesClient.FetchPhoto(request)
                                    .AddOnSuccessListener(PhotoSuccessListener)
                                    .AddOnFailureListener(PhotoFailureListener);

            }
            catch (Exception e)
            {
                LoggingManager.Instance.ErrorAsync(e);
            }

            return null;
        }
    }
}
