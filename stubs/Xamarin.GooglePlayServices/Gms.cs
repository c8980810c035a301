// Stand-in for Google Play services written for this project (Android.Gms.Common, Android.Gms.Tasks,
// Android.Gms.Location): play services are available, tasks complete at once, the fused location
// answers with the host example's position (LocationManager.SetHostLocation) and geofences fire
// when that position enters or leaves them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
        public const int ServiceVersionUpdateRequired = 2;
        public const int ServiceDisabled = 3;
        public const int SignInRequired = 4;
        public const int NetworkError = 7;
        public const int InternalError = 8;
        public const int ServiceInvalid = 9;
        public const int DeveloperError = 10;
        public const int Canceled = 13;
        public const int Timeout = 14;
        public const int ApiUnavailable = 16;

        public ConnectionResult(int statusCode)
        {
            ErrorCode = statusCode;
        }

        public int ErrorCode { get; }

        public string ErrorMessage => ErrorCode == Success ? null : "Error " + ErrorCode;

        public bool IsSuccess => ErrorCode == Success;

        /// <summary>
        /// Always false here. In Play services it is true when the result carries a pending intent
        /// that can resolve the error.
        /// </summary>
        public bool HasResolution => false;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>What IsGooglePlayServicesAvailable answers (the host example may make play services missing).</summary>
        public static int Status { get; set; } = ConnectionResult.Success;

        public int IsGooglePlayServicesAvailable(Context context) => Status;

        /// <summary>
        /// Always false, so callers never offer a repair. Play services answers true for errors
        /// such as a missing, outdated or disabled Play services app.
        /// </summary>
        public bool IsUserResolvableError(int errorCode) => false;

        /// <summary>
        /// Gives the word Error followed by the number. Play services returns the code's name, such
        /// as SERVICE_MISSING.
        /// </summary>
        public string GetErrorString(int errorCode) => "Error " + errorCode;

        /// <summary>
        /// Always builds a dialog that shows only the error text, and never returns null. Play
        /// services returns null for an error the user cannot resolve, and otherwise a dialog that
        /// leads to installing, updating or enabling it.
        /// </summary>
        public Dialog GetErrorDialog(Android.App.Activity activity, int errorCode, int requestCode) => new AlertDialog.Builder(activity).SetMessage(GetErrorString(errorCode)).Create();
    }

    public class GooglePlayServicesNotAvailableException : Java.Lang.Exception
    {
        public GooglePlayServicesNotAvailableException(int errorCode) : base("Google Play services not available: " + errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    public class GooglePlayServicesRepairableException : Java.Lang.Exception
    {
        public GooglePlayServicesRepairableException(int connectionStatusCode, string message, Intent intent) : base(message)
        {
            ConnectionStatusCode = connectionStatusCode;
            Intent = intent;
        }

        public int ConnectionStatusCode { get; }

        public Intent Intent { get; }
    }

    public class GooglePlayServicesUtil : Java.Lang.Object
    {
        public static int IsGooglePlayServicesAvailable(Context context) => GoogleApiAvailability.Status;
    }
}

namespace Android.Gms.Common.Apis
{
    public static class CommonStatusCodes
    {
        public const int Success = 0;
        public const int Error = 13;
        public const int ApiNotConnected = 17;
        public const int Canceled = 16;
        public const int Interrupted = 14;
        public const int Timeout = 15;
        public const int ResolutionRequired = 6;
        public const int NetworkError = 7;
        public const int InternalError = 8;
        public const int DeveloperError = 10;
    }

    public class Statuses : Java.Lang.Object
    {
        public Statuses(int statusCode, string statusMessage = null)
        {
            StatusCode = statusCode;
            StatusMessage = statusMessage;
        }

        public int StatusCode { get; }

        public string StatusMessage { get; }

        public bool IsSuccess => StatusCode == CommonStatusCodes.Success;

        public bool IsCanceled => StatusCode == CommonStatusCodes.Canceled;

        public bool HasResolution => false;
    }

    public class ApiException : Java.Lang.Exception
    {
        public ApiException(Statuses status) : base(status.StatusCode + ": " + status.StatusMessage)
        {
            Status = status;
        }

        public Statuses Status { get; }

        public int StatusCode => Status.StatusCode;
    }

    public class ResolvableApiException : ApiException
    {
        public ResolvableApiException(Statuses status) : base(status)
        {
        }

        /// <summary>
        /// Does nothing, so no resolution screen opens and OnActivityResult never receives the
        /// request code. Play services starts the resolution activity and reports its outcome
        /// there.
        /// </summary>
        public void StartResolutionForResult(Android.App.Activity activity, int requestCode)
        {
        }
    }

    public interface IApi : IJavaObject
    {
    }

    public sealed class Api : Java.Lang.Object, IApi
    {
        public Api(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The old client object: it connects at once.</summary>
    public class GoogleApiClient : Java.Lang.Object
    {
        readonly List<IConnectionCallbacks> _callbacks = new List<IConnectionCallbacks>();

        public bool IsConnected { get; private set; }

        public bool IsConnecting => false;

        public void Connect()
        {
            // Connects synchronously and calls every OnConnected, with a null hint, before Connect
            // returns. Play services connects in the background and calls back later.
            IsConnected = true;
            foreach (var callback in _callbacks.ToList())
            {
                callback.OnConnected(null);
            }
        }

        public void Disconnect() => IsConnected = false;

        public void StopAutoManage(Android.Support.V4.App.FragmentActivity lifecycleActivity)
        {
        }

        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected(Bundle connectionHint);

            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener : IJavaObject
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }

        public sealed class Builder : Java.Lang.Object
        {
            readonly GoogleApiClient _client = new GoogleApiClient();

            public Builder(Context context)
            {
            }

            public Builder AddApi(IApi api) => this;

            public Builder AddApi(Api api) => this;

            public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
            {
                _client._callbacks.Add(listener);
                return this;
            }

            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;

            /// <summary>
            /// The activity is ignored, so nothing connects the client when the activity starts. In
            /// Play services, auto-manage connects it in onStart and disconnects it in onStop.
            /// </summary>
            public Builder EnableAutoManage(Android.Support.V4.App.FragmentActivity fragmentActivity, IOnConnectionFailedListener unresolvedConnectionFailedListener) => this;

            public Builder EnableAutoManage(Android.Support.V4.App.FragmentActivity fragmentActivity, int clientId, IOnConnectionFailedListener unresolvedConnectionFailedListener) => this;

            public GoogleApiClient Build() => _client;
        }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener : IJavaObject
    {
        void OnFailure(Java.Lang.Exception e);
    }

    public interface IOnCanceledListener : IJavaObject
    {
        void OnCanceled();
    }

    /// <summary>A finished task of play services: listeners added are called at once.</summary>
    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object _result;
        readonly Java.Lang.Exception _exception;

        protected Task()
        {
        }

        Task(Java.Lang.Object result, Java.Lang.Exception exception)
        {
            _result = result;
            _exception = exception;
        }

        public static Task FromResult(Java.Lang.Object result) => new Task(result, null);

        public static Task FromException(Java.Lang.Exception exception) => new Task(null, exception);

        public virtual bool IsComplete => true;

        public virtual bool IsSuccessful => _exception == null;

        public virtual bool IsCanceled => false;

        public virtual Java.Lang.Exception Exception => _exception;

        public virtual Java.Lang.Object Result
        {
            get
            {
                if (_exception != null)
                {
                    throw new Android.Gms.Tasks.RuntimeExecutionException(_exception);
                }
                return _result;
            }
        }

        /// <summary>
        /// The exception type is ignored, and a failure always surfaces wrapped in
        /// RuntimeExecutionException. Play services throws the failure itself when it is of that
        /// type.
        /// </summary>
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => Result;

        public virtual Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            // The listener runs on the caller's thread before this returns, and the success and
            // failure overloads behave the same way. Play services schedules the listener on the
            // main thread even for a task that is already complete.
            listener.OnComplete(this);
            return this;
        }

        public virtual Task AddOnCompleteListener(Android.App.Activity activity, IOnCompleteListener listener) => AddOnCompleteListener(listener);

        public virtual Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            if (IsSuccessful)
            {
                listener.OnSuccess(_result);
            }
            return this;
        }

        public virtual Task AddOnSuccessListener(Android.App.Activity activity, IOnSuccessListener listener) => AddOnSuccessListener(listener);

        public virtual Task AddOnFailureListener(IOnFailureListener listener)
        {
            if (!IsSuccessful)
            {
                listener.OnFailure(_exception);
            }
            return this;
        }

        public virtual Task AddOnFailureListener(Android.App.Activity activity, IOnFailureListener listener) => AddOnFailureListener(listener);

        public virtual Task AddOnCanceledListener(IOnCanceledListener listener) => this;

        /// <summary>Awaits the task (Xamarin's AsAsync extension does the same).</summary>
        public System.Threading.Tasks.Task<Java.Lang.Object> AsAsync() => IsSuccessful ? System.Threading.Tasks.Task.FromResult(_result) : System.Threading.Tasks.Task.FromException<Java.Lang.Object>(_exception);

        public System.Runtime.CompilerServices.TaskAwaiter<Java.Lang.Object> GetAwaiter() => AsAsync().GetAwaiter();
    }

    public static class TaskExtensions
    {
        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Task task) where TResult : class => (TResult)(object)await task.AsAsync();
    }

    public class RuntimeExecutionException : Java.Lang.RuntimeException
    {
        public RuntimeExecutionException(Java.Lang.Exception cause) : base(cause?.Message, cause)
        {
        }
    }

    public static class Tasks
    {
        public static Task ForResult(Java.Lang.Object result) => Task.FromResult(result);

        public static Task ForException(Java.Lang.Exception exception) => Task.FromException(exception);

        /// <summary>
        /// Never blocks, since every task here is already complete, and a failure comes out as
        /// RuntimeExecutionException. Play services throws ExecutionException wrapping the failure
        /// and refuses to run on the main thread.
        /// </summary>
        public static Java.Lang.Object Await(Task task) => task.Result;
    }
}

namespace Android.Gms.Location
{
    using Android.Gms.Tasks;
    using Location = Android.Locations.Location;
    using LocationManager = Android.Locations.LocationManager;

    public sealed class LocationRequest : Java.Lang.Object
    {
        public const int PriorityHighAccuracy = 100;
        public const int PriorityBalancedPowerAccuracy = 102;
        public const int PriorityLowPower = 104;
        public const int PriorityNoPower = 105;

        public static LocationRequest Create() => new LocationRequest();

        public int Priority { get; private set; } = PriorityBalancedPowerAccuracy;

        public long Interval { get; private set; } = 3600000;

        public long FastestInterval { get; private set; } = 600000;

        public float SmallestDisplacement { get; private set; }

        public int NumUpdates { get; private set; } = int.MaxValue;

        public LocationRequest SetPriority(int priority)
        {
            Priority = priority;
            return this;
        }

        public LocationRequest SetInterval(long millis)
        {
            Interval = millis;
            return this;
        }

        public LocationRequest SetFastestInterval(long millis)
        {
            FastestInterval = millis;
            return this;
        }

        public LocationRequest SetSmallestDisplacement(float smallestDisplacementMeters)
        {
            SmallestDisplacement = smallestDisplacementMeters;
            return this;
        }

        public LocationRequest SetNumUpdates(int numUpdates)
        {
            NumUpdates = numUpdates;
            return this;
        }

        public LocationRequest SetExpirationDuration(long millis) => this;
    }

    public class LocationResult : Java.Lang.Object
    {
        public LocationResult(IList<Location> locations)
        {
            Locations = locations;
        }

        public IList<Location> Locations { get; }

        public Location LastLocation => Locations.LastOrDefault();
    }

    public class LocationAvailability : Java.Lang.Object
    {
        public bool IsLocationAvailable { get; set; } = true;
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result)
        {
        }

        public virtual void OnLocationAvailability(LocationAvailability locationAvailability)
        {
        }
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);
    }

    /// <summary>The fused location: the last position is the host example's, updates follow its moves.</summary>
    public class FusedLocationProviderClient : Java.Lang.Object
    {
        readonly Dictionary<LocationCallback, EventHandler<Location>> _callbacks = new Dictionary<LocationCallback, EventHandler<Location>>();

        internal FusedLocationProviderClient()
        {
        }

        public Task LastLocation => Task.FromResult(LocationManager.HostLocation is Location location ? Fused(location) : null);

        public Task GetLastLocation() => LastLocation;

        public System.Threading.Tasks.Task<Location> GetLastLocationAsync() => System.Threading.Tasks.Task.FromResult(LocationManager.HostLocation is Location location ? Fused(location) : null);

        static Location Fused(Location location)
        {
            location.Provider = "fused";
            return location;
        }

        public Task RequestLocationUpdates(LocationRequest request, LocationCallback callback, Looper looper)
        {
            // The request and the looper are ignored. Every host move is passed on, however short
            // or frequent, on whichever thread raises HostLocationChanged, and any current
            // position is passed before this returns. The fused provider keeps to the interval,
            // displacement and update count, and calls back on the looper's thread.
            EventHandler<Location> handler = (s, location) => callback.OnLocationResult(new LocationResult(new List<Location> { Fused(location) }));
            lock (_callbacks)
            {
                _callbacks[callback] = handler;
            }
            LocationManager.HostLocationChanged += handler;
            var current = LocationManager.HostLocation;
            if (current != null)
            {
                callback.OnLocationResult(new LocationResult(new List<Location> { Fused(current) }));
            }
            return Task.FromResult(null);
        }

        public System.Threading.Tasks.Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper)
        {
            RequestLocationUpdates(request, callback, looper);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public System.Threading.Tasks.Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback) => RequestLocationUpdatesAsync(request, callback, null);

        public Task RemoveLocationUpdates(LocationCallback callback)
        {
            EventHandler<Location> handler;
            lock (_callbacks)
            {
                if (_callbacks.TryGetValue(callback, out handler))
                {
                    _callbacks.Remove(callback);
                }
            }
            if (handler != null)
            {
                LocationManager.HostLocationChanged -= handler;
            }
            return Task.FromResult(null);
        }

        public System.Threading.Tasks.Task RemoveLocationUpdatesAsync(LocationCallback callback)
        {
            RemoveLocationUpdates(callback);
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }

    public static class LocationServices
    {
        static readonly FusedLocationProviderClient _fused = new FusedLocationProviderClient();
        static readonly GeofencingClient _geofencing = new GeofencingClient();

        public static Android.Gms.Common.Apis.Api API { get; } = new Android.Gms.Common.Apis.Api("LocationServices.API");

        public static FusedLocationProviderClient GetFusedLocationProviderClient(Context context) => _fused;

        public static FusedLocationProviderClient GetFusedLocationProviderClient(Android.App.Activity activity) => _fused;

        public static GeofencingClient GetGeofencingClient(Context context) => _geofencing;

        public static SettingsClient GetSettingsClient(Context context) => new SettingsClient();
    }

    public class SettingsClient : Java.Lang.Object
    {
        /// <summary>
        /// Always succeeds. Play services fails the task with a ResolvableApiException when the
        /// device's location settings do not meet the request.
        /// </summary>
        public Task CheckLocationSettings(LocationSettingsRequest request) => Task.FromResult(new LocationSettingsResponse());
    }

    public class LocationSettingsRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder AddLocationRequest(LocationRequest request) => this;

            public Builder SetAlwaysShow(bool show) => this;

            public LocationSettingsRequest Build() => new LocationSettingsRequest();
        }
    }

    public class LocationSettingsResponse : Java.Lang.Object
    {
    }

    public interface IGeofence : IJavaObject
    {
        string RequestId { get; }
    }

    public static class Geofence
    {
        public const int GeofenceTransitionEnter = 1;
        public const int GeofenceTransitionExit = 2;
        public const int GeofenceTransitionDwell = 4;
        public const long NeverExpire = -1;
    }

    internal sealed class CircularGeofence : Java.Lang.Object, IGeofence
    {
        public string RequestId { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public float Radius { get; set; }

        public int TransitionTypes { get; set; }

        public long ExpirationDuration { get; set; } = Geofence.NeverExpire;

        public int LoiteringDelay { get; set; }

        public bool Inside { get; set; }

        public bool Contains(Location location)
        {
            var results = new float[1];
            Location.DistanceBetween(Latitude, Longitude, location.Latitude, location.Longitude, results);
            return results[0] <= Radius;
        }
    }

    public class GeofenceBuilder : Java.Lang.Object
    {
        readonly CircularGeofence _fence = new CircularGeofence();

        public GeofenceBuilder SetRequestId(string requestId)
        {
            _fence.RequestId = requestId;
            return this;
        }

        public GeofenceBuilder SetCircularRegion(double latitude, double longitude, float radius)
        {
            _fence.Latitude = latitude;
            _fence.Longitude = longitude;
            _fence.Radius = radius;
            return this;
        }

        public GeofenceBuilder SetExpirationDuration(long durationMillis)
        {
            _fence.ExpirationDuration = durationMillis;
            return this;
        }

        public GeofenceBuilder SetTransitionTypes(int transitionTypes)
        {
            _fence.TransitionTypes = transitionTypes;
            return this;
        }

        public GeofenceBuilder SetLoiteringDelay(int loiteringDelayMs)
        {
            _fence.LoiteringDelay = loiteringDelayMs;
            return this;
        }

        public GeofenceBuilder SetNotificationResponsiveness(int notificationResponsivenessMs) => this;

        public IGeofence Build()
        {
            // Only the request ID is checked. Play services also rejects a fence built without
            // transition types, a circular region or an expiration duration.
            if (_fence.RequestId == null)
            {
                throw new Java.Lang.IllegalArgumentException("Request ID not set.");
            }
            return _fence;
        }
    }

    public class GeofencingRequest : Java.Lang.Object
    {
        public const int InitialTriggerEnter = 1;
        public const int InitialTriggerExit = 2;
        public const int InitialTriggerDwell = 4;

        internal List<IGeofence> Fences { get; } = new List<IGeofence>();

        internal int InitialTrigger { get; set; } = InitialTriggerEnter | InitialTriggerDwell;

        public IList<IGeofence> Geofences => Fences;

        public class Builder : Java.Lang.Object
        {
            readonly GeofencingRequest _request = new GeofencingRequest();

            public Builder SetInitialTrigger(int initialTrigger)
            {
                _request.InitialTrigger = initialTrigger;
                return this;
            }

            public Builder AddGeofence(IGeofence geofence)
            {
                _request.Fences.Add(geofence);
                return this;
            }

            public Builder AddGeofences(IList<IGeofence> geofences)
            {
                _request.Fences.AddRange(geofences);
                return this;
            }

            public GeofencingRequest Build()
            {
                if (_request.Fences.Count == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("No geofence has been added to this request.");
                }
                return _request;
            }
        }
    }

    public static class GeofenceStatusCodes
    {
        public const int GeofenceNotAvailable = 1000;
        public const int GeofenceTooManyGeofences = 1001;
        public const int GeofenceTooManyPendingIntents = 1002;
        public const int GeofenceInsufficientLocationPermission = 1004;

        public static string GetStatusCodeString(int statusCode) => "GEOFENCE_ERROR " + statusCode;
    }

    /// <summary>
    /// Keeps the geofences the app adds; each move of the host example's position that crosses a
    /// fence sends the fence's pending intent with the transition (read back by GeofencingEvent).
    /// </summary>
    public class GeofencingClient : Java.Lang.Object
    {
        const int MaxGeofences = 100;
        readonly List<KeyValuePair<CircularGeofence, PendingIntent>> _fences = new List<KeyValuePair<CircularGeofence, PendingIntent>>();

        internal GeofencingClient()
        {
            LocationManager.HostLocationChanged += OnMoved;
        }

        /// <summary>The geofences registered now.</summary>
        public IList<IGeofence> Registered
        {
            get
            {
                lock (_fences)
                {
                    return _fences.Select(f => (IGeofence)f.Key).ToList();
                }
            }
        }

        public Task AddGeofences(GeofencingRequest request, PendingIntent pendingIntent)
        {
            if (!new LocationManager().IsProviderEnabled(LocationManager.GpsProvider) && !new LocationManager().IsProviderEnabled(LocationManager.NetworkProvider))
            {
                return Task.FromException(new Android.Gms.Common.Apis.ApiException(new Android.Gms.Common.Apis.Statuses(GeofenceStatusCodes.GeofenceNotAvailable)));
            }
            var initial = new List<CircularGeofence>();
            lock (_fences)
            {
                if (_fences.Count + request.Fences.Count > MaxGeofences)
                {
                    return Task.FromException(new Android.Gms.Common.Apis.ApiException(new Android.Gms.Common.Apis.Statuses(GeofenceStatusCodes.GeofenceTooManyGeofences)));
                }
                var position = LocationManager.HostLocation;
                foreach (CircularGeofence fence in request.Fences)
                {
                    _fences.RemoveAll(f => f.Key.RequestId == fence.RequestId);
                    fence.Inside = position != null && fence.Contains(position);
                    _fences.Add(new KeyValuePair<CircularGeofence, PendingIntent>(fence, pendingIntent));
                    // Only the enter trigger is honoured at registration. In Play services,
                    // InitialTriggerExit also sends an exit for a fence the device is already
                    // outside, and InitialTriggerDwell sends a dwell.
                    if (fence.Inside && (request.InitialTrigger & GeofencingRequest.InitialTriggerEnter) != 0 && (fence.TransitionTypes & Geofence.GeofenceTransitionEnter) != 0)
                    {
                        initial.Add(fence);
                    }
                }
            }
            foreach (var fence in initial)
            {
                Send(pendingIntent, Geofence.GeofenceTransitionEnter, new List<IGeofence> { fence }, LocationManager.HostLocation);
            }
            return Task.FromResult(null);
        }

        public System.Threading.Tasks.Task AddGeofencesAsync(GeofencingRequest request, PendingIntent pendingIntent) => AddGeofences(request, pendingIntent).AsAsync();

        public Task RemoveGeofences(IList<string> geofenceRequestIds)
        {
            lock (_fences)
            {
                _fences.RemoveAll(f => geofenceRequestIds.Contains(f.Key.RequestId));
            }
            return Task.FromResult(null);
        }

        public Task RemoveGeofences(PendingIntent pendingIntent)
        {
            lock (_fences)
            {
                _fences.RemoveAll(f => f.Value == pendingIntent);
            }
            return Task.FromResult(null);
        }

        public System.Threading.Tasks.Task RemoveGeofencesAsync(IList<string> geofenceRequestIds) => RemoveGeofences(geofenceRequestIds).AsAsync();

        public System.Threading.Tasks.Task RemoveGeofencesAsync(PendingIntent pendingIntent) => RemoveGeofences(pendingIntent).AsAsync();

        void OnMoved(object sender, Location location)
        {
            var events = new List<Tuple<PendingIntent, int, CircularGeofence>>();
            lock (_fences)
            {
                foreach (var entry in _fences)
                {
                    var inside = entry.Key.Contains(location);
                    if (inside == entry.Key.Inside)
                    {
                        continue;
                    }
                    entry.Key.Inside = inside;
                    // Only enter and exit are produced. Dwell is never sent, whatever the
                    // loitering delay, and the expiration duration is never applied, so fences
                    // stay until removed. Play services does both.
                    var transition = inside ? Geofence.GeofenceTransitionEnter : Geofence.GeofenceTransitionExit;
                    if ((entry.Key.TransitionTypes & transition) != 0)
                    {
                        events.Add(Tuple.Create(entry.Value, transition, entry.Key));
                    }
                }
            }
            foreach (var group in events.GroupBy(e => new { e.Item1, e.Item2 }))
            {
                Send(group.Key.Item1, group.Key.Item2, group.Select(e => (IGeofence)e.Item3).ToList(), location);
            }
        }

        static void Send(PendingIntent pendingIntent, int transition, IList<IGeofence> fences, Location location)
        {
            var fillIn = new Intent();
            fillIn.PutExtra(GeofencingEvent.ExtraTransition, transition);
            fillIn.PutStringArrayListExtra(GeofencingEvent.ExtraFences, fences.Select(f => f.RequestId).ToList());
            fillIn.PutExtra(GeofencingEvent.ExtraLocation, location);
            pendingIntent?.Send(Android.App.Application.Context, Result.Ok, fillIn);
        }
    }

    public class GeofencingEvent : Java.Lang.Object
    {
        internal const string ExtraTransition = "com.google.android.location.intent.extra.transition";
        internal const string ExtraFences = "com.google.android.location.intent.extra.geofence_list";
        internal const string ExtraLocation = "com.google.android.location.intent.extra.triggering_location";

        GeofencingEvent()
        {
        }

        public static GeofencingEvent FromIntent(Intent intent)
        {
            var ids = intent?.GetStringArrayListExtra(ExtraFences);
            return new GeofencingEvent
            {
                GeofenceTransition = intent?.GetIntExtra(ExtraTransition, -1) ?? -1,
                TriggeringGeofences = ids == null ? null : ids.Select(id => (IGeofence)new CircularGeofence { RequestId = id }).ToList(),
                TriggeringLocation = intent?.GetParcelableExtra(ExtraLocation) as Location,
                ErrorCode = ids == null ? GeofenceStatusCodes.GeofenceNotAvailable : -1,
            };
        }

        public bool HasError => ErrorCode != -1;

        public int ErrorCode { get; private set; }

        public int GeofenceTransition { get; private set; }

        public IList<IGeofence> TriggeringGeofences { get; private set; }

        public Location TriggeringLocation { get; private set; }
    }
}
