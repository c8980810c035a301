/*
 * Geocodes a service's customer address in the background. When the geocoder answers OK, it stores
 * the coordinates on the local service, tells listeners the new location and queues a mobile
 * operation carrying the result. ExecuteGeoLocationAsync only starts the work,
 * ExecuteServiceGeoLocationAsync runs it one request at a time, and CreateMobileOperationAsync
 * builds the operation payload. Each outcome, successful or not, is logged, and exceptions are
 * logged with the service instead of being rethrown.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.GpsExtended;
using JalvaNex.Plugins.Notification;
using Plugin.NormalizerGeocoder.Core.Entities;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Messaging;

#endregion

namespace PelviDor.Mobile.Business.Logic.Operation.Services.GpsLocationManagement
{
    public class GpsLocationManagement : IGpsLocationManagement
    {
        #region Fields

        /// <summary>
        /// Static and created with one slot, so at most one geolocation runs at a time across all
        /// instances of this class; it is taken and released inside ExecuteServiceGeoLocationAsync.
        /// </summary>
        private static SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private INotificationService _notificationService;
        private ILoggedUser _loggedUserService;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the MvvmCross container on first use and then cached in the backing field;
        /// LoggedUserService works the same way.
        /// </summary>
        protected INotificationService NotificationService => _notificationService
                    ?? (_notificationService = MvvmCross.Mvx.IoCProvider.Resolve<INotificationService>());

        protected ILoggedUser LoggedUserService => _loggedUserService
            ?? (_loggedUserService = MvvmCross.Mvx.IoCProvider.Resolve<ILoggedUser>());

        #endregion

        #region ExecuteGeoLocation

        /// <summary>
        /// Queues the geolocation on the thread pool and returns an already-completed task at once,
        /// so awaiting it does not wait for the geocoding; results and errors are handled only
        /// inside ExecuteServiceGeoLocationAsync.
        /// </summary>
        public Task ExecuteGeoLocationAsync(ServiceEntity service)
        {
            var taskRun = Task.Run(() => ExecuteServiceGeoLocationAsync(service));

            return Task<bool>.FromResult(true);
        }

        private async Task ExecuteServiceGeoLocationAsync(ServiceEntity service)
        {
            try
            {
                await _semaphore.WaitAsync();

                string address = service.GetCustomerAddress();
                string location = service.CustomerAddressLocation;
                string postalCode = service.CustomerAddressZipcode;
                // The country code sent to the geocoder comes from the regional settings for the
                // logged user's store, not from the service itself.
                var regionalSetting = await RegionalSettingsList.Instance;
                string country = regionalSetting.GetCountryCodeForFranchise(LoggedUserService.User.StoreID);

                //Realizem crida al servei de geolocalitzaciˇ
                NormalizedAddress postprocessedAddress = await MvvmCross.Mvx.IoCProvider.Resolve<INormalizerGeocoderProvider>().GetGeocodeAddressForMobileAsync(address, country, location, postalCode);

                // A null response counts as not OK through the null-conditional, so nothing is
                // stored and the log shows an empty result.
                bool statusOk = postprocessedAddress?.Status == "OK";
                if (statusOk == true)
                {
                    //Generem crida a la operačp corresponent per guardar les dades obtingudes al servidor
                    //En aquest punt tenim el servei descarregat i possiblement amb modificacions pel splits. Nomes cal buscar el servei
                    //i modificar-li els camps corresponents. Ens el quedam llest i generam la mobile operation
                    string lat = postprocessedAddress.Result.LocationLat.ToString();
                    // Converted with the current culture, in which the listeners read them back;
                    // the server's copy in CreateMobileOperationAsync is culture-invariant.
                    string lon = postprocessedAddress.Result.LocationLng.ToString();

                    // The local copy of the service is updated first, with the numeric
                    // coordinates, before listeners are told and before the server operation is
                    // queued.
                    await (await AllServices.Instance).UpdateLocationAsync(service, postprocessedAddress.Result.LocationLat, postprocessedAddress.Result.LocationLng);

                    var serviceGpsLocations = new List<ServiceGpsLocation>();
                    var currentLocation = new ServiceGpsLocation();
                    currentLocation.ServiceNumber = service.Number;
                    currentLocation.Latitude = lat;
                    currentLocation.Longitude = lon;
                    currentLocation.PlaceId = postprocessedAddress.Result.PlaceId.ToString();
                    serviceGpsLocations.Add(currentLocation);


                    // Listeners receive a one-item list holding the service number, the
                    // coordinates as text and the place id.
                    await NotificationService.PublishAsync(new NotificationRefreshServiceGpsLocationMessage(this, serviceGpsLocations));
                    
                    //Generar mobile operation
                    await CreateMobileOperationAsync(service, postprocessedAddress);
                }

                //Log
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Geolocation result");
                sb.AppendLine(" ServiceNumber: " + service.Number);
                sb.AppendLine(" Address: " + address);
                sb.AppendLine(" City: " + location);
                sb.AppendLine(" Postal code: " + postalCode);
                sb.AppendLine(" Country: " + country);
                sb.AppendLine(" Result: " + postprocessedAddress?.Status);
                // The geocoder's message is added to the log only when the status is not OK, so
                // each failure entry carries its reason.
                if (statusOk == false)
                {
                    sb.AppendLine(" Message result: " + postprocessedAddress?.Message);
                }

                await LoggingManager.Instance.LogGeoInfoAsync(sb.ToString());
            }
            catch (Exception ex)
            {
                // Any failure above, including resolving the geocoder or reading regional
                // settings, is logged with the service and swallowed, so the background task ends
                // without a fault.
                await LoggingManager.Instance.LogGeoExceptionAsync(ex.Message, ex, service);
            }
            finally
            {
                // Released in finally so that an exception during the work does not leave the
                // single slot held and block every later geolocation.
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Builds the geolocated-service payload from the geocoder result and hands it to
        /// MobileOperationsFactory; delivery services use the Customer address fields and the
        /// delivery operation type, other services the Customer2 fields and the pickup operation
        /// type.
        /// </summary>
        private Task CreateMobileOperationAsync(ServiceEntity service, NormalizedAddress postprocessedAddress)
        {
            MobileOperationServiceGeolocatedModel model = new MobileOperationServiceGeolocatedModel();
            model.ServiceNumber = service.Number;
            model.AutoLocation = 1;
            model.PlaceId = postprocessedAddress.Result.PlaceId.ToString();
            model.FormattedAddress = postprocessedAddress.Result.FormattedAddress;
            model.CountryCode = postprocessedAddress.Result.CountryCode;
            // Coordinates are written with the invariant culture, so a latitude such as 41.5 is
            // always sent with a dot as the decimal separator.
            model.Latitude = postprocessedAddress.Result.LocationLat.ToString(CultureInfo.InvariantCulture);
            model.Longitude = postprocessedAddress.Result.LocationLng.ToString(CultureInfo.InvariantCulture);
            model.ServiceDate = service.CreatedOn.ToString("dd/MM/yyyy HH:mm:ss");
            model.ServiceAddress = service.IsDeliveryType() ? service.CustomerAddressStreet : service.Customer2AddressStreet;
            model.ServiceLocality = service.IsDeliveryType() ? service.CustomerAddressLocation : service.Customer2AddressLocation;
            model.ServiceProvince = service.IsDeliveryType() ? service.CustomerAddressState : service.Customer2AddressState;
            model.ServicePostalCode = service.IsDeliveryType() ? service.CustomerAddressZipcode : service.Customer2AddressZipcode;
            model.Provider = "NG.Google";
            model.SerializedResult = ""; //EN IOS NO TRACTEN AquO
            model.State = "New";
            return MobileOperationsFactory.ProcessOperationAsync(service.IsDeliveryType() ? OperationTypeEnum.DeliveryMobileServiceGeolocated : OperationTypeEnum.PickupMobileServiceGeolocated, model);
        }

        #endregion
    }
}
