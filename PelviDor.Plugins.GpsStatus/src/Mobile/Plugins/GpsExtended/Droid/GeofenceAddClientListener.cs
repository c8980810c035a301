/*
 * Reports the result of a request to add geofences. On success, it tells the geofencing listener
 * that monitoring began for each definition given to the constructor. On failure, it turns the
 * Play services status code into a GeofencingException and passes it to the error callback. The
 * instance is the completion listener of the add task, so OnComplete runs when that task finishes.
 */
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Plugins.GpsExtended.Droid
{
    public class GeofenceAddClientListener : GeofenceClientListener
    {
        /// <summary>
        /// Kept only so the success path can name each geofence that the add request covered.
        /// </summary>
        private IEnumerable<GeofenceDefinition> _addedGeofences;

        public GeofenceAddClientListener(IGeofencingListener geofencingListener, Action<Exception> onErrorCallback, IEnumerable<GeofenceDefinition> addedGeofences)
            : base(geofencingListener, onErrorCallback)
        {
            _addedGeofences = addedGeofences;
        }

        public override void OnComplete(Task task)
        {
            if (task.IsSuccessful)
            {
                foreach (GeofenceDefinition geofenceDefinition in _addedGeofences)
                {
                    GeofencingListener.OnMonitoringStarted(geofenceDefinition.Id);
                }

                return;
            }

            // A failure with any other exception type carries no status code, so only a generic
            // error can be reported.
            if (!(task.Exception is ApiException exception))
            {
                OnErrorCallback(new GeofencingException("An exception diferent from ApiException occurred. Unable to get more error details."));
                return;
            }
            // Only these four status codes produce an error; any other code matches no case, and
            // neither callback runs.
            switch (exception.StatusCode)
            {
                case 13:
                    OnErrorCallback(new GeofencingException($"Error adding geofence ({13})."));
                    break;
                case 1001:
                    OnErrorCallback(new GeofencingException($"Too many geofences ({1001})."));
                    break;
                case 1002:
                    OnErrorCallback(new GeofencingException($"Too many pending intents ({1002})."));
                    break;
                case 1000:
                    OnErrorCallback(new GeofencingException($"Geofence not available ({1000})."));
                    break;
            }
        }
    }
}
