/*
 * Shared base for Play services task listeners used in geofencing. It holds the monitoring
 * listener and the error callback, and it derives from Java.Lang.Object so Android can call
 * OnComplete.
 */
using Android.Gms.Tasks;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using System;

namespace PelviDor.Mobile.Plugins.GpsExtended.Droid
{
    public abstract class GeofenceClientListener : Java.Lang.Object, IOnCompleteListener
    {
        protected IGeofencingListener GeofencingListener { get; }
        protected Action<Exception> OnErrorCallback { get; }

        public GeofenceClientListener(IGeofencingListener geofencingListener, Action<Exception> onErrorCallback)
        {
            GeofencingListener = geofencingListener;
            OnErrorCallback = onErrorCallback;
        }

        public abstract void OnComplete(Task task);
    }
}
