/*
 * Abstract Android fragment base for direction-solving screens, typed by a view model derived from
 * SolveDirectionsBaseViewModel. It opens a place picker with the view model's API key and country
 * code. When the activity result arrives, it turns the returned place into JSON, a country code
 * and coordinates, and hands them to the view model on a background task. It then writes the
 * address back into the autocomplete fragment on the UI thread. Country codes come either from a
 * place's address components or from a reverse geocode of its coordinates, and clipboard helpers
 * copy service or customer data and publish a toast notification.
 */
#region

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Location;
using Android.Gms.Location.Places.UI;
using Android.Locations;
using Android.Net;
using Android.OS;
using Android.Support.V4.App;
using Android.Telephony;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Google.Places;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlacePicker;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Views.Maps.ContractResolver;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.BitmapCreator;
using MvvmCross.Localization;
using JalvaNex.Plugins.Notification.Messages;
using Newtonsoft.Json;
using Xamarin.Essentials;
using String = System.String;

#endregion

namespace PelviDor.Mobile.Application.Droid.Views.Maps
{
    public abstract class BaseDirectionsView<T> : PelviDorHostedFragmentView<T>
        where T : SolveDirectionsBaseViewModel
    {
        private IMvxLanguageBinder _textSource;
        /// <summary>
        /// Resolved from the IoC container on first use and cached in _textSource, so later reads
        /// reuse the same binder.
        /// </summary>
        protected IMvxLanguageBinder TextSource => _textSource ??= MvvmCross.Mvx.IoCProvider.Resolve<IMvxLanguageBinder>();
        /// <summary>
        /// Unlike TextSource, this resolves the notification service again on every access.
        /// </summary>
        protected JalvaNex.Plugins.Notification.INotificationService NotificationManager => MvvmCross.Mvx.IoCProvider.Resolve<JalvaNex.Plugins.Notification.INotificationService>();
        #region Atributes
        /// <summary>
        /// Request code for the place picker activity; ExecuteOnActivityResultReceived tells
        /// results apart by comparing against this and PLACE_AUTOCOMPLETE_REQUEST_CODE, so the two
        /// values must stay distinct.
        /// </summary>
        protected static readonly int PLACE_PICKER_REQUEST = 3;

        protected int PLACE_AUTOCOMPLETE_REQUEST_CODE = 2;
        public BindableMapView _mapView;
        /// <summary>
        /// Autocomplete fragment whose text is updated after a place is picked; it may be null,
        /// which the result handlers tolerate through null-conditional calls.
        /// </summary>
        public AutocompleteSupportFragment _placeAutocompleteFragment;
        public View _view;
        #endregion

        /// <summary>
        /// Logs at info level with the connection result's error message; nothing is shown to the
        /// user.
        /// </summary>
        public void ExecuteOnConnectionFailed(ConnectionResult result)
        {
            LoggingManager.Instance.InfoAsync("Solve direction connection failed error:",
                new object[] {result.ErrorMessage});
        }

        /// <summary>
        /// Error al solicitar lugares google.
        /// </summary>
        /// <param name="p0">Estado de la operación.</param>
        public void LogError(Statuses p0)
        {
            LoggingManager.Instance.ErrorAsync("Solve direction  error:",
                new object[] {p0.StatusMessage});
            // Status code 9010 selects the daily-limit message; every other status falls back to
            // the generic geolocation error toast.
            if (p0.StatusCode == 9010)
                ShowToast(TextSource.GetText("Message_Error_DailyLimitGeolocatingAddress"),
                    ToastLength.Long);
            else
                ShowToast(TextSource.GetText("Message_Error_GeolocatingAddress"), ToastLength.Long);
        }

        /// <summary>
        /// The clipboard text is built from the service matching the selected map point as address,
        /// zip code and location joined by commas, for example "Main St 1", "28001" and "Madrid"
        /// give "Main St 1, 28001, Madrid".
        /// </summary>
        public async void SendAddressToClipboard(string text)
        {
            var numService = TypedViewModel.SelectedMapPoint.Number;
            // AllServices.Instance is awaited to obtain the service collection, which is then
            // searched by the selected map point's number.
            var service = (await AllServices.Instance).GetService(TypedViewModel.SelectedMapPoint.Number);
            await Clipboard.SetTextAsync($"{service.GetCustomerAddress()}, " +
                                         $"{service.GetCustomerAddressZipCode()}, " +
                                         $"{service.GetCustomerAddressLocation()}");

            // The notification is published on a thread-pool task that is not awaited, so the
            // method finishes once the clipboard write completes.
            Task.Run(async () =>
            {
                await NotificationManager.PublishInfoNotificationAsync(
                    TypedViewModel.TextSource.GetText("Message_Error_AddressCopiedToClipboard"),
                    NotificationModeEnum.Toast, "DEFAULT");
            });
        }

        /// <summary>
        /// Método que copia el texto al clipboard y muestra un mensaje informando de ello al usuario
        /// </summary>
        /// <param name="text">Texto a copiar al clipboard</param>
        public async void SendCustomerInfoToClipboard(string text)
        {
            // The given text is copied as-is; the service lookup afterwards only chooses the
            // wording of the toast.
            await Clipboard.SetTextAsync(text);
            Task.Run(async () =>
            {
                var service = (await AllServices.Instance).GetService(TypedViewModel.SelectedMapPoint.Number);

                // Delivery-type services get the delivery-info message; every other service gets
                // the picking-info message.
                if (service.IsDeliveryType())
                    await NotificationManager.PublishInfoNotificationAsync(
                        TypedViewModel.TextSource.GetText("Label_MessageSolveDirections_DeliveryInfoClipboard"),
                        NotificationModeEnum.Toast, "DEFAULT");
                else
                    await NotificationManager.PublishInfoNotificationAsync(
                        TypedViewModel.TextSource.GetText("Label_MessageSolveDirections_PickingInfoClipboard"),
                        NotificationModeEnum.Toast, "DEFAULT");
            });
        }

        /// <summary>
        /// Builds the picker intent from the current Activity, adds the view model's API key and
        /// country code as extras, and starts it with PLACE_PICKER_REQUEST so the result comes back
        /// through ExecuteOnActivityResultReceived. Play Services exceptions are logged, and a task
        /// completed with true is returned in every case.
        /// </summary>
        protected Task ExecuteOnPickPlaceAsync(NotificationSolveAddressPickPlaceMessage msg)
        {
            try
            {
                var builder = new ALVIVOPlacePicker();
                var intent = builder.Build(Activity);

                intent.PutExtra("GoogleApiKey", TypedViewModel.GoogleApiKey);
                intent.PutExtra("CountryCode", TypedViewModel.CountryCode);
                StartActivityForResult(intent, PLACE_PICKER_REQUEST);
            }
            catch (GooglePlayServicesRepairableException e)
            {
                LoggingManager.Instance.ErrorAsync(e);
            }
            catch (GooglePlayServicesNotAvailableException e2)
            {
                LoggingManager.Instance.ErrorAsync(e2);
            }

            return Task.FromResult(true);
        }
        
        /// <summary>
        /// Reverse-geocodes the place's coordinates to at most one address and returns its country
        /// code; the result is an empty string when the place has no coordinates or the geocoder
        /// finds nothing.
        /// </summary>
        protected string GetCountryId(Android.Gms.Location.Places.IPlace place)
        {
            var countryId = "";
            var geocoder = new Geocoder(Activity);

            if (place.LatLng != null)
            {
                var address = geocoder.GetFromLocation(
                    place.LatLng.Latitude, place.LatLng.Longitude, 1);

                if (address != null && address.Count() > 0) countryId = address.First().CountryCode;
            }

            return countryId;
        }

        /// <summary>
        /// Starts the same picker intent, with the same extras, request code and error handling, as
        /// ExecuteOnPickPlaceAsync.
        /// </summary>
        protected Task OnPickPlaceAsync(NotificationSolveAddressPickPlaceMessage msg)
        {
            try
            {
                var builder = new ALVIVOPlacePicker();
                var intent = builder.Build(Activity);

                intent.PutExtra("GoogleApiKey", TypedViewModel.GoogleApiKey);
                intent.PutExtra("CountryCode", TypedViewModel.CountryCode);
                StartActivityForResult(intent, PLACE_PICKER_REQUEST);
            }
            catch (GooglePlayServicesRepairableException e)
            {
                LoggingManager.Instance.ErrorAsync(e);
            }
            catch (GooglePlayServicesNotAvailableException e2)
            {
                LoggingManager.Instance.ErrorAsync(e2);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// The Google Places API select places.
        /// </summary>
        /// <param name="p0"> place</param>
        protected void ExecuteOnPlaceSelected(Place p0)
        {
            // Reference loops are ignored so cyclic object references are skipped during
            // serialization instead of throwing.
            var json = JsonConvert.SerializeObject(p0, new JsonSerializerSettings()
            {
                ContractResolver = new GooglePlaceContractResolver() { IgnoreSerializableAttribute = true }
                , ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });

            // The country code here comes from the Place overload that reads address components;
            // the task returned by the view model is not awaited.
            ViewModel.OnSelectedPlaceAsync(p0.Address.ToString(), p0.Name, p0.LatLng.Latitude,
                 p0.LatLng.Longitude,
                p0.Id, GetCountryId(p0), json);
        }

        /// <summary>
        /// The specified method is called when an activity which was launched exits
        /// </summary>
        /// <param name="requestCode">The request code specified when starting the activity.</param>
        /// <param name="resultCode">The result code specified by the second activity.</param>
        /// <param name="data">The Intent that carries the result data.</param>
        protected void ExecuteOnActivityResultReceived(int requestCode, int resultCode, Intent data)
        {
            try
            {
                // Only two request codes are handled, the autocomplete flow and the picker started
                // by ExecuteOnPickPlaceAsync; any other code falls through without action.
                if (requestCode == PLACE_AUTOCOMPLETE_REQUEST_CODE)
                {
                    if (resultCode == (int)Result.Ok)
                    {
                        // PlaceAutocomplete.GetPlace returns an IPlace, so the GetCountryId call
                        // below uses the geocoder overload.
                        var place = PlaceAutocomplete.GetPlace(Activity, data);
                        var placeToSerialize = new PlaceToSerialize(place);
                        var json = JsonConvert.SerializeObject(placeToSerialize, new JsonSerializerSettings()
                        {
                            ContractResolver = new PlacePickerContractResolver() { IgnoreSerializableAttribute = true }
                            , ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                        });

                        Task.Run(async () =>
                        {
                            // This branch requires the view model to be a
                            // SolveDirectionsViewModel; the cast through object is what lets the
                            // generic ViewModel be converted to that type.
                            await ((SolveDirectionsViewModel)(object)ViewModel).SetPickedPlaceAsync(
                             place.LatLng.Latitude,
                             place.LatLng.Longitude,
                             place.AddressFormatted.ToString(),
                             place.Id,
                             GetCountryId(place),
                             json);

                            // The fragment text must be set on the UI thread because this code
                            // runs inside a thread-pool task.
                            Activity.RunOnUiThread(() =>
                            {
                                _placeAutocompleteFragment?.SetText(place.AddressFormatted.ToString());
                            });
                        });
                    }
                    else if (resultCode == PlaceAutocomplete.ResultError)
                    {
                        // Autocomplete errors are only logged with their status message; the view
                        // model is not told.
                        Statuses status = PlaceAutocomplete.GetStatus(Activity, data);
                        LoggingManager.Instance.ErrorAsync("xamarin", $"Place: {status.StatusMessage}");
                    }
                    else if (resultCode == (int)Result.Canceled)
                    {
                        LoggingManager.Instance.InfoAsync(
                            "Solve direction - Place picker: The user canceled the operation.");
                    }
                }
                else if (requestCode == PLACE_PICKER_REQUEST)
                {
                    if (resultCode == (int)Result.Ok)
                    {
                        // The picker returns the chosen place as a parcelable extra stored under
                        // the key "lng".
                        var place = (Place)data.GetParcelableExtra("lng");

                        try
                        {
                            var placeToSerialize = new PlaceToSerialize(place);
                            var json = JsonConvert.SerializeObject(placeToSerialize, new JsonSerializerSettings()
                            {
                                ContractResolver = new PlacePickerContractResolver() { IgnoreSerializableAttribute = true }
                            , ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                            });

                            // A missing id or address becomes an empty string, so the view model
                            // receives no null for either.
                            string id = String.IsNullOrEmpty(place.Id) ? "" : place.Id;
                            string address = String.IsNullOrEmpty(place?.Address) ? "" : place.Address;
                            // Here the country code comes from a synchronous reverse geocode of
                            // the coordinates, run on the calling thread before the task starts.
                            var countryId = GetCountryId(place.LatLng.Latitude, place.LatLng.Longitude);
                            var latitude = place.LatLng.Latitude;
                            var longitude = place.LatLng.Longitude;

                            // Values are captured into locals first, so inside the task place is
                            // only needed again for the fragment text update.
                            Task.Run(async () =>
                            {
                                await ViewModel.SetPickedPlaceAsync(
                                latitude,
                                longitude,
                                address,
                                id,
                                countryId,
                                json);

                                Activity.RunOnUiThread(() =>
                                {
                                    _placeAutocompleteFragment?.SetText(place?.Address?.ToString());
                                });
                            });
                        }
                        catch (Exception) { }
                    }
                    else if (resultCode == PlacePicker.ResultError)
                    {
                        // Picker errors are logged at info level with their status message.
                        var status = PlacePicker.GetStatus(Activity, data);

                        LoggingManager.Instance.InfoAsync("Solve direction error",
                            $"PlacePicker: {status.StatusMessage}");
                    }
                    else if (resultCode == (int)Result.Canceled)
                    {
                        LoggingManager.Instance.InfoAsync(
                            "Solve direction - Place picker: The user canceled the operation.");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from either branch that escape the inner handling are logged here and
                // not rethrown.
                LoggingManager.Instance.ErrorAsync(e);
            }
        }

        /// <summary>
        /// Returns the short name of the first address component whose first two types are
        /// "country" then "political"; for example a component with types [country, political] and
        /// short name ES yields ES. Components with fewer than two types are skipped, and any
        /// exception is logged and yields an empty string.
        /// </summary>
        protected string GetCountryId(Place place)
        {
            try
            {
                foreach (var addressComponent in place.AddressComponents.AsList())
                {
                    if (addressComponent.Types.Count() >= 2)
                        if (addressComponent.Types[0] == "country" && addressComponent.Types[1] == "political")
                            return addressComponent.ShortName;
                }
            }
            catch (Exception e)
            {
                LoggingManager.Instance.ErrorAsync(e);
            }

            return string.Empty;
        }

        /// <summary>
        /// Reverse-geocodes the coordinates to at most one address and returns its country code, or
        /// an empty string when the geocoder returns null or no results.
        /// </summary>
        protected string GetCountryId(double latitude, double longitude)
        {
            var geocoder = new Geocoder(Activity);

            var address = geocoder.GetFromLocation(latitude, longitude, 1);

            return address != null && address.Count() > 0 ? address.First().CountryCode : string.Empty;
        }
    }
}
