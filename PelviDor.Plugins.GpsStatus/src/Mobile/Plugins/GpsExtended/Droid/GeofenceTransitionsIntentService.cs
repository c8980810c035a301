/*
 * Background intent service that receives geofence events from Play services through the
 * PendingIntent built by GeofencingManager. It forwards each entered or exited fence to the
 * listener resolved from the MvvmCross container. OnHandleIntent parses the intent and logs and
 * drops error events. It then turns each triggering fence into a GeofenceTransition and logs a
 * summary line built by GetGeofenceTransitionDetails and GetTransitionString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.Util;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using MvvmCross;

namespace PelviDor.Mobile.Plugins.GpsExtended.Droid
{
    [Service]
    public class GeofenceTransitionsIntentService : IntentService
    {
        private const string TAG = "GeofenceTransitionsIS";

        public IGeofencingListener Listener { get; }

        public GeofenceTransitionsIntentService() : base(TAG)
        {
            // The listener is looked up once, when the service instance is built. If none is
            // registered, Listener stays null, so transitions are still logged but not forwarded.
            if (Mvx.IoCProvider.CanResolve<IGeofencingListener>())
            {
                Listener = Mvx.IoCProvider.Resolve<IGeofencingListener>();
            }
        }

        protected override void OnHandleIntent(Intent intent)
        {
            var geofencingEvent = GeofencingEvent.FromIntent(intent);
            // An error event carries no usable transition, so it is logged through GetErrorString
            // and the intent is dropped.
            if (geofencingEvent.HasError)
            {
                var errorMessage = GetErrorString(geofencingEvent.ErrorCode);
                Log.Error(TAG, errorMessage);
                return;
            }


            var geofenceTransition = geofencingEvent.GeofenceTransition;
            // Only enter and exit are handled. Any other transition value is logged as an error
            // and nothing is forwarded.
            if (geofenceTransition == Geofence.GeofenceTransitionEnter || geofenceTransition == Geofence.GeofenceTransitionExit)
            {
                var triggeringGeofences = geofencingEvent.TriggeringGeofences;

                foreach (var triggeringGeofence in triggeringGeofences)
                {
                    // Each triggering fence gets its own transition object, but every one shares
                    // the device location that triggered the event rather than the fence centre,
                    // and Radius is left at zero.
                    var transition = new GeofenceTransition
                    {
                        Geofence = new GeofenceDefinition
                        {
                            Id = triggeringGeofence.RequestId,
                            Latitude = geofencingEvent.TriggeringLocation.Latitude,
                            Longitude = geofencingEvent.TriggeringLocation.Longitude
                        },
                        TransitionType = geofenceTransition == Geofence.GeofenceTransitionEnter ? GeofenceTransitionTypeEnum.Enter : GeofenceTransitionTypeEnum.Exit,
                    };

                    Listener?.OnGeofenceTransition(transition);
                }

                // The summary uses the same fence list; an enter on fences "a" and "b" logs
                // "Entered: a, b".
                var geofenceTransitionDetails = GetGeofenceTransitionDetails(this, geofenceTransition, triggeringGeofences);

                Log.Info(TAG, geofenceTransitionDetails);

            }
            else
            {
                Log.Error(TAG, $"Geofence transition error: invalid transition type {geofenceTransition}");
            }
        }

        /// <summary>
        /// Puts the transition word first and then the request ids of the triggering fences joined
        /// by ", ". An empty list gives "Entered: " with nothing after it.
        /// </summary>
        private string GetGeofenceTransitionDetails(Context context, int geofenceTransition, IList<IGeofence> triggeringGeofences)
        {
            // Get the transition type.
            string geofenceTransitionString = GetTransitionString(geofenceTransition);

            // Get the Ids of each geofence that was triggered.
            List<string> triggeringGeofencesIdsList = new List<string>();
            foreach (IGeofence geofence in triggeringGeofences)
            {
                triggeringGeofencesIdsList.Add(geofence.RequestId);
            }
            string triggeringGeofencesIdsString = string.Join(", ", triggeringGeofencesIdsList);

            return geofenceTransitionString + ": " + triggeringGeofencesIdsString;
        }

        private string GetTransitionString(int transitionType)
        {
            switch (transitionType)
            {
                case Geofence.GeofenceTransitionEnter:
                    return "Entered";
                case Geofence.GeofenceTransitionExit:
                    return "Exit";
                default:
                    return "Unknown";
            }
        }

        public static string GetErrorString(Exception ex)
        {
            return "";
        }

        /// <summary>
        /// Maps the three named geofence status codes to readable text. Every other code falls
        /// through to the generic message.
        /// </summary>
        public static string GetErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case GeofenceStatusCodes.GeofenceNotAvailable:
                    return "Geofence service is not available now";
                case GeofenceStatusCodes.GeofenceTooManyGeofences:
                    return "Your app has registered too many geofences";
                case GeofenceStatusCodes.GeofenceTooManyPendingIntents:
                    return "You have provided too many PendingIntents to the addGeofences() call";
                default:
                    return "Unknown error: the Geofence service is not available now";
            }
        }
    }
}
