/*
 * Completion handler for a geofence removal request. It keeps the removed fence's id and, when the
 * Play services task succeeds, passes that id to the listener's OnMonitoringStopped. This override
 * does nothing when the task failed.
 */
using System;
using Android.Gms.Tasks;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;

namespace PelviDor.Mobile.Plugins.GpsExtended.Droid
{
    public class GeofenceRemoveClientListener : GeofenceClientListener
    {
        private string _fenceId;

        public GeofenceRemoveClientListener(IGeofencingListener geofencingListener, Action<Exception> onErrorCallback, string fenceId) : base(geofencingListener, onErrorCallback)
        {
            _fenceId = fenceId;
        }

        public override void OnComplete(Task task)
        {
            if (task.IsSuccessful)
            {
                GeofencingListener.OnMonitoringStopped(_fenceId);
            }
        }
    }
}
