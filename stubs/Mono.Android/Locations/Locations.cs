// Stand-in for Mono.Android written for this project: android.location. The device's position is
// the one the host example sets with LocationManager.SetHostLocation; listeners hear each change.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Locations
{
    public class Location : Java.Lang.Object, IParcelable
    {
        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteParcelable(this, flags);

        public Location(string provider)
        {
            Provider = provider;
            // Android leaves the time of a new Location at 0 until it is set; this stub stamps the
            // current time.
            Time = Java.Lang.JavaSystem.CurrentTimeMillis();
        }

        public Location(Location l)
        {
            Provider = l.Provider;
            Latitude = l.Latitude;
            Longitude = l.Longitude;
            Altitude = l.Altitude;
            Accuracy = l.Accuracy;
            Speed = l.Speed;
            Bearing = l.Bearing;
            Time = l.Time;
        }

        public string Provider { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }

        /// <summary>
        /// Android starts a Location with no accuracy (0, HasAccuracy false). Here every Location
        /// carries 5 metres, and the Has properties below are always true even when nothing was
        /// set.
        /// </summary>
        public float Accuracy { get; set; } = 5f;

        public float Speed { get; set; }

        public float Bearing { get; set; }

        public long Time { get; set; }

        public bool HasAccuracy => true;

        public bool HasAltitude => true;

        public bool HasSpeed => true;

        public bool HasBearing => true;

        public bool IsFromMockProvider => false;

        /// <summary>
        /// Derived from SystemClock on every read here, so it keeps growing. On Android it is the
        /// fixed value stored with the fix, 0 unless set.
        /// </summary>
        public long ElapsedRealtimeNanos => SystemClock.ElapsedRealtime() * 1000000L;

        /// <summary>Distance in metres on the WGS84 sphere approximation (haversine).</summary>
        public float DistanceTo(Location dest)
        {
            var results = new float[1];
            DistanceBetween(Latitude, Longitude, dest.Latitude, dest.Longitude, results);
            return results[0];
        }

        /// <summary>
        /// Android solves this on the WGS84 ellipsoid and, when results is longer, also writes the
        /// initial and final bearings. This stub uses a sphere and fills only results[0].
        /// </summary>
        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            const double radius = 6371008.8;
            var dLat = (endLatitude - startLatitude) * Math.PI / 180;
            var dLon = (endLongitude - startLongitude) * Math.PI / 180;
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(startLatitude * Math.PI / 180) * Math.Cos(endLatitude * Math.PI / 180) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            results[0] = (float)(radius * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)));
        }

        public override string ToString() => "Location[" + Provider + " " + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "]";
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras);
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }

        public Power PowerRequirement { get; set; }
    }

    public enum Accuracy
    {
        NoRequirement = 0,
        Fine = 1,
        Coarse = 2,
        High = 3,
        Medium = 2,
        Low = 1,
    }

    public enum Power
    {
        NoRequirement = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }

    /// <summary>The device's location service; the host example moves the device.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";
        public const string FusedProvider = "fused";
        public const string ProvidersChangedAction = "android.location.PROVIDERS_CHANGED";

        static readonly object _lock = new object();
        static Location _current;
        static readonly HashSet<string> _disabled = new HashSet<string>();
        static readonly List<KeyValuePair<string, ILocationListener>> _listeners = new List<KeyValuePair<string, ILocationListener>>();

        /// <summary>Raised with each new host position (other location stand-ins listen to it).</summary>
        public static event EventHandler<Location> HostLocationChanged;

        /// <summary>The position the host example set last (null before any).</summary>
        public static Location HostLocation
        {
            get
            {
                lock (_lock)
                {
                    return _current == null ? null : new Location(_current);
                }
            }
        }

        /// <summary>Moves the device: listeners of the enabled providers hear the new position.</summary>
        public static void SetHostLocation(double latitude, double longitude, float accuracy = 5f, double altitude = 0, float speed = 0)
        {
            var location = new Location(GpsProvider) { Latitude = latitude, Longitude = longitude, Accuracy = accuracy, Altitude = altitude, Speed = speed };
            List<KeyValuePair<string, ILocationListener>> listeners;
            lock (_lock)
            {
                _current = location;
                listeners = _listeners.Where(l => !_disabled.Contains(l.Key)).ToList();
            }
            foreach (var listener in listeners)
            {
                listener.Value.OnLocationChanged(new Location(location) { Provider = listener.Key });
            }
            HostLocationChanged?.Invoke(null, new Location(location));
        }

        /// <summary>Turns a provider (gps, network) on or off, as the user does in the settings.</summary>
        public static void SetHostProviderEnabled(string provider, bool enabled)
        {
            List<KeyValuePair<string, ILocationListener>> listeners;
            lock (_lock)
            {
                if (enabled)
                {
                    _disabled.Remove(provider);
                }
                else
                {
                    _disabled.Add(provider);
                }
                listeners = _listeners.Where(l => l.Key == provider).ToList();
            }
            foreach (var listener in listeners)
            {
                if (enabled)
                {
                    listener.Value.OnProviderEnabled(provider);
                }
                else
                {
                    listener.Value.OnProviderDisabled(provider);
                }
            }
            Android.App.Application.Context.SendBroadcast(new Android.Content.Intent(ProvidersChangedAction));
        }

        public IList<string> AllProviders => new List<string> { GpsProvider, NetworkProvider, PassiveProvider };

        public IList<string> GetProviders(bool enabledOnly)
        {
            lock (_lock)
            {
                return AllProviders.Where(p => !enabledOnly || !_disabled.Contains(p)).ToList();
            }
        }

        /// <summary>
        /// The criteria are ignored here, unlike Android. GetBestProvider below therefore returns
        /// the first enabled provider, which is gps while it is on.
        /// </summary>
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => GetProviders(enabledOnly);

        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GetProviders(enabledOnly).FirstOrDefault();

        public bool IsProviderEnabled(string provider)
        {
            lock (_lock)
            {
                return !_disabled.Contains(provider);
            }
        }

        public bool IsLocationEnabled => IsProviderEnabled(GpsProvider) || IsProviderEnabled(NetworkProvider);

        public Location GetLastKnownLocation(string provider)
        {
            var location = HostLocation;
            if (location != null)
            {
                location.Provider = provider;
            }
            return IsProviderEnabled(provider) ? location : null;
        }

        /// <summary>
        /// minTime and minDistance are ignored: listeners hear every SetHostLocation call, where
        /// Android throttles updates by them.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (_lock)
            {
                _listeners.Add(new KeyValuePair<string, ILocationListener>(provider, listener));
            }
        }

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener, Looper looper) => RequestLocationUpdates(provider, minTime, minDistance, listener);

        /// <summary>
        /// Android waits for a fresh fix. This stub answers at once with the last known position,
        /// and never calls the listener if there is none.
        /// </summary>
        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper)
        {
            var location = GetLastKnownLocation(provider);
            if (location != null)
            {
                listener.OnLocationChanged(location);
            }
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (_lock)
            {
                _listeners.RemoveAll(l => l.Value == listener);
            }
        }
    }

    public class Address : Java.Lang.Object
    {
        readonly List<string> _lines = new List<string>();

        public Address(Java.Util.Locale locale)
        {
            Locale = locale;
        }

        public Java.Util.Locale Locale { get; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public bool HasLatitude => true;

        public bool HasLongitude => true;

        public string CountryName { get; set; }

        public string CountryCode { get; set; }

        public string AdminArea { get; set; }

        public string SubAdminArea { get; set; }

        public string Locality { get; set; }

        public string SubLocality { get; set; }

        public string Thoroughfare { get; set; }

        public string SubThoroughfare { get; set; }

        public string PostalCode { get; set; }

        public string FeatureName { get; set; }

        public int MaxAddressLineIndex => _lines.Count - 1;

        public string GetAddressLine(int index) => index >= 0 && index < _lines.Count ? _lines[index] : null;

        public void SetAddressLine(int index, string line)
        {
            while (_lines.Count <= index)
            {
                _lines.Add(null);
            }
            _lines[index] = line;
        }
    }

    /// <summary>Geocoding needs a network service; the host example can give one, else there are no results.</summary>
    public class Geocoder : Java.Lang.Object
    {
        public Geocoder(Android.Content.Context context)
        {
        }

        public Geocoder(Android.Content.Context context, Java.Util.Locale locale)
        {
        }

        public static Func<string, int, IList<Address>> ByName { get; set; }

        public static Func<double, double, int, IList<Address>> ByLocation { get; set; }

        public static bool IsPresent => ByName != null || ByLocation != null;

        public IList<Address> GetFromLocationName(string locationName, int maxResults) => ByName?.Invoke(locationName, maxResults) ?? new List<Address>();

        public System.Threading.Tasks.Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) => System.Threading.Tasks.Task.FromResult(GetFromLocationName(locationName, maxResults));

        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => ByLocation?.Invoke(latitude, longitude, maxResults) ?? new List<Address>();

        public System.Threading.Tasks.Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults) => System.Threading.Tasks.Task.FromResult(GetFromLocation(latitude, longitude, maxResults));
    }
}
