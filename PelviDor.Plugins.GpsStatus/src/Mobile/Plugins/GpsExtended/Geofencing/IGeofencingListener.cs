/*
 * Callbacks the geofencing code uses to report monitoring changes, fence crossings and errors back
 * to the app.
 */
using System;

namespace PelviDor.Mobile.Plugins.GpsExtended.Geofencing
{
    public interface IGeofencingListener
    {
        void OnMonitoringStarted(string identifier);

        void OnMonitoringStopped();

        void OnMonitoringStopped(string identifier);

        void OnGeofenceTransition(GeofenceTransition result);

        void OnError(Exception error);
    }
}
