/*
 * Receives callbacks from the geofencing plugin and passes the ones the business layer needs on to
 * the awaited AllServices.Instance singleton. Errors and the parameterless stop are only logged.
 * Entering a geofence, and starting or stopping monitoring for an identifier, are each forwarded
 * as a call on AllServices. For an identifier, the log write finishes before that call is made.
 */
using System;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class GeofencingListener : IGeofencingListener
    {
        public void OnError(Exception error)
        {
            LoggingManager.Instance.LogGeoExceptionAsync("Geofencing error", error);
        }

        public async void OnGeofenceTransition(GeofenceTransition result)
        {
            // Only Enter transitions go on to AllServices; any other transition type returns at
            // once, without logging.
            if (result.TransitionType != GeofenceTransitionTypeEnum.Enter)
            {
                return;
            }

            var allServices = await AllServices.Instance;
            await allServices.OnGeofenceEnteredAsync(result);
        }

        public async void OnMonitoringStarted(string identifier)
        {
            await LoggingManager.Instance.LogGeoInfoAsync($"Geofencing set for {identifier}.");

            var allServices = await AllServices.Instance;
            await allServices.OnGeofenceAddedAsync(identifier);
        }

        public void OnMonitoringStopped()
        {
            LoggingManager.Instance.LogGeoInfoAsync("Geofencing stopped.");
        }

        public async void OnMonitoringStopped(string identifier)
        {
            await LoggingManager.Instance.LogGeoInfoAsync($"Geofencing stopped for {identifier}.");

            var allServices = await AllServices.Instance;
            await allServices.OnGeofenceRemovedAsync(identifier);
        }
    }
}
