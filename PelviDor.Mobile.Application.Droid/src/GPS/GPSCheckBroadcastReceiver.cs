/*
 * A broadcast receiver that, for any intent it gets, asks the Android location manager whether the
 * GPS provider is enabled. If it is not, it publishes a delayed NotificationGpsDisabledMessage
 * through the notification service resolved from the container.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Core.Services.AppCenter;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Droid.GPS
{
    public class GPSCheckBroadcastReceiver : BroadcastReceiver
    {
        #region Properties

        /// <summary>
        /// Resolved from the container on every access rather than cached in a field.
        /// </summary>
        protected INotificationService NotificationManager => Mvx.IoCProvider.Resolve<INotificationService>();

        #endregion

        public override async void OnReceive(Context context, Intent intent)
        {
            LocationManager locationManager = (LocationManager) context.GetSystemService(Context.LocationService);
            //Verifica si el GPS esta habilitado
            if (!locationManager.IsProviderEnabled(LocationManager.GpsProvider))
            {
                // Only the disabled case publishes anything; an enabled provider returns without a
                // message.
                await NotificationManager.DelayedPublishAsync(new NotificationGpsDisabledMessage(this), "DEFAULT", true);
            }
        }
    }
}
