/*
 * Android implementation of geofence monitoring on the Play services GeofencingClient.
 * InitializeAsync must run first: it stores the listener, creates the client and sets the flag
 * that every add, remove and clear call checks before doing anything. Fences are built into one
 * GeofencingRequest and registered against a single cached PendingIntent that starts
 * GeofenceTransitionsIntentService. Results come back asynchronously through client listener
 * objects, and every failure is routed to the listener's OnError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Locations;
using Android.OS;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using MvvmCross;

namespace PelviDor.Mobile.Plugins.GpsExtended.Droid
{
    public class GeofencingManager : IGeofencingManager
    {
        private const int IntervalInSeconds = 30;

        private const int FastestIntervalInSeconds = 900;

        private const int Priority = LocationRequest.PriorityBalancedPowerAccuracy;

        /// <summary>
        /// Converted to milliseconds when used, so 300 becomes 300000.
        /// </summary>
        private const int LoiteringInSeconds = 300;

        /// <summary>
        /// Keyed by fence Id, so a later definition with the same Id replaces the earlier one.
        /// ClearFencesAsync reads it only to decide whether anything needs removing.
        /// </summary>
        private readonly Dictionary<string, GeofenceDefinition> _registeredFences = new Dictionary<string, GeofenceDefinition>();

        private GeofencingClient _geofencingClient;
        private IGeofencingListener _geofenceListener;
        private PendingIntent _geofencePendingIntent;
        private bool _isInitialized;

        /// <summary>
        /// _isInitialized is set even when Play services are unavailable. In that case the client
        /// stays null and the error has already gone to the listener.
        /// </summary>
        public Task InitializeAsync(IGeofencingListener listener)
        {
            _geofenceListener = listener ?? throw new ArgumentNullException(nameof(listener));

            InitializeGoogleAPI();

            _isInitialized = true;

            return Task.FromResult(true);
        }

        private void InitializeGoogleAPI()
        {
            var errorCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);

            if (errorCode == global::Android.Gms.Common.ConnectionResult.Success)
            {
                // Keeps an existing client, so a repeated initialization reuses it. After
                // StopMonitoringAsync clears the field, a new client is built here.
                if (_geofencingClient == null)
                {
                    _geofencingClient = LocationServices.GetGeofencingClient(Application.Context);
                }
            }
            else
            {
                OnError(new GeofencingException("Google Play services are unavailable."));
            }
        }

        public Task AddFenceAsync(GeofenceDefinition geofence)
        {
            // A null fence completes without error or callback.
            if (geofence == null)
                return Task.FromResult(false);

            var geofences = new List<GeofenceDefinition> { geofence };
            return AddFencesAsync(geofences);
        }

        public Task AddFencesAsync(IEnumerable<GeofenceDefinition> geofences)
        {
            // Before initialization, or for a null or empty list, the call completes without
            // registering anything.
            if (!_isInitialized)
                return Task.FromResult(true);

            if (geofences == null || !geofences.Any())
                return Task.FromResult(true);

            // Registrar las geofences en el cliente antes de agregarlas
            foreach (var geofence in geofences)
            {
                // Fences are recorded before the client is asked. They stay recorded even if the
                // request later fails.
                _registeredFences[geofence.Id] = geofence;
            }

            AddGeofencesToClient(geofences);

            return Task.FromResult(true);
        }

        private void AddGeofencesToClient(IEnumerable<GeofenceDefinition> geofences)
        {
            try
            {
                var geofenceList = new List<IGeofence>();

                foreach (var geofence in geofences)
                {
                    // The request id set here is what the intent service reads back as RequestId,
                    // and what RemoveFenceAsync must pass to remove this fence.
                    var builder = new GeofenceBuilder()
                        .SetRequestId(geofence.Id)
                        .SetCircularRegion(
                            geofence.Latitude,
                            geofence.Longitude,
                            geofence.Radius
                        );

                    builder = builder.SetLoiteringDelay(LoiteringInSeconds * 1000);
                    builder = builder.SetExpirationDuration(Geofence.NeverExpire);

                    // Only entry is requested, so the service is not sent exit events for these
                    // fences.
                    builder = builder.SetTransitionTypes(Geofence.GeofenceTransitionEnter);


                    var geofenceItem = builder.Build();

                    geofenceList.Add(geofenceItem);
                }

                if (geofenceList.Any())
                {
                    // InitialTriggerEnter makes Play services report an entry right away for any
                    // fence the device is already inside.
                    var geofencingRequest = new GeofencingRequest.Builder()
                        .SetInitialTrigger(GeofencingRequest.InitialTriggerEnter)
                        .AddGeofences(geofenceList)
                        .Build();

                    var geofencePendingIntent = GetPendingIntent();
                    // Returns before Play services answers. Success or failure is reported later
                    // by GeofenceAddClientListener, with OnError as its error path.
                    _geofencingClient.AddGeofences(geofencingRequest, geofencePendingIntent)
                        .AddOnCompleteListener(new GeofenceAddClientListener(_geofenceListener, OnError, geofences));
                }
            }
            catch (global::Java.Lang.Exception ex)
            {
                OnError(ex);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        public Task RemoveFenceAsync(string fenceId)
        {
            if (!_isInitialized)
                return Task.FromResult(true);

            try
            {
                // Removes by request id. The listener hears OnMonitoringStopped with this id only
                // after the task succeeds.
                _geofencingClient.RemoveGeofences(new List<string> { fenceId })
                    .AddOnCompleteListener(new GeofenceRemoveClientListener(_geofenceListener, OnError, fenceId));
            }
            catch (Exception ex)
            {
                OnError(ex);
            }


            return Task.FromResult(true);
        }

        public async Task ClearFencesAsync()
        {
            if (!_isInitialized)
            {
                return;
            }


            var fences = new List<GeofenceDefinition>(_registeredFences.Values);

            if (fences == null || !fences.Any())
                return;

            try
            {
                // Removing by PendingIntent drops every fence registered with the shared intent.
                // This is the only call here that awaits the outcome, and the listener is told
                // without an id.
                await _geofencingClient.RemoveGeofencesAsync(GetPendingIntent());
                _geofenceListener.OnMonitoringStopped();
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        /// <summary>
        /// Created once and cached, so adding and clearing refer to the same PendingIntent. On
        /// Android 12 and later a mutability flag must be given, and Mutable lets Play services add
        /// the event data to the intent.
        /// </summary>
        private PendingIntent GetPendingIntent()
        {
            if (_geofencePendingIntent == null)
            {
                var intent = new Intent(Application.Context, typeof(GeofenceTransitionsIntentService));
                var flags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable : PendingIntentFlags.UpdateCurrent;
                _geofencePendingIntent = PendingIntent.GetService(Application.Context, 0, intent, flags);
            }

            return _geofencePendingIntent;
        }

        private void OnError(Exception error)
        {
            // Relies on the listener stored by InitializeAsync; before that it is null.
            _geofenceListener.OnError(error);
        }

        public Task StopMonitoringAsync()
        {
            // Releases the client but leaves _isInitialized true. Later calls depend on a new
            // InitializeAsync to rebuild the client.
            if (_isInitialized && _geofencingClient != null)
            {
                _geofencingClient.Dispose();
                _geofencingClient = null;
            }

            return Task.FromResult(true);
        }
    }
}
