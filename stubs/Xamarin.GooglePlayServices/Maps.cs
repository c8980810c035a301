// Stand-in for Google Maps and Places written for this project (Android.Gms.Maps, Android.Gms.Maps.Model,
// Google.Places, Android.Gms.Location.Places): a map draws nothing and keeps its markers, lines and
// camera; places come from what the host example registers with PlacesHost.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object, IParcelable
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Max(-90, Math.Min(90, latitude));
            // Longitude is stored as given, unlike Maps, whose LatLng wraps it into the range
            // [-180, 180); only latitude is clamped here, so a longitude of 190 stays 190.
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags)
        {
            dest.WriteDouble(Latitude);
            dest.WriteDouble(Longitude);
        }

        public override bool Equals(object obj) => obj is LatLng other && other.Latitude == Latitude && other.Longitude == Longitude;

        public override int GetHashCode() => Latitude.GetHashCode() ^ Longitude.GetHashCode();

        public override string ToString() => "lat/lng: (" + Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture) + ")";
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            // No check is made here, unlike Maps, which throws when the southwest latitude is
            // north of the northeast latitude.
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        /// <summary>
        /// Center averages plainly, so a box that crosses the 180th meridian gets a centre on the
        /// far side of the globe, unlike Maps, which handles that crossing.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);

        /// <summary>
        /// Contains and Including compare plain longitude ranges, unlike Maps, which treats a
        /// southwest longitude greater than the northeast one as a box crossing the 180th meridian.
        /// </summary>
        public bool Contains(LatLng point) => point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude && point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude;

        public LatLngBounds Including(LatLng point) => new LatLngBounds(new LatLng(Math.Min(Southwest.Latitude, point.Latitude), Math.Min(Southwest.Longitude, point.Longitude)), new LatLng(Math.Max(Northeast.Latitude, point.Latitude), Math.Max(Northeast.Longitude, point.Longitude)));

        public static Builder InvokeBuilder() => new Builder();

        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> _points = new List<LatLng>();

            public Builder Include(LatLng point)
            {
                _points.Add(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (_points.Count == 0)
                {
                    throw new Java.Lang.IllegalStateException("no included points");
                }
                return new LatLngBounds(new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)), new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
            }
        }
    }

    public sealed class CameraPosition : Java.Lang.Object, IParcelable
    {
        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteParcelable(this, flags);

        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public static CameraPosition FromLatLngZoom(LatLng target, float zoom) => new CameraPosition(target, zoom, 0, 0);

        public static Builder InvokeBuilder() => new Builder();

        public static Builder InvokeBuilder(CameraPosition camera) => new Builder().Target(camera.Target).Zoom(camera.Zoom).Tilt(camera.Tilt).Bearing(camera.Bearing);

        public sealed class Builder : Java.Lang.Object
        {
            LatLng _target = new LatLng(0, 0);
            float _zoom;
            float _tilt;
            float _bearing;

            public Builder Target(LatLng location)
            {
                _target = location;
                return this;
            }

            public Builder Zoom(float zoom)
            {
                _zoom = zoom;
                return this;
            }

            public Builder Tilt(float tilt)
            {
                _tilt = tilt;
                return this;
            }

            public Builder Bearing(float bearing)
            {
                _bearing = bearing;
                return this;
            }

            public CameraPosition Build() => new CameraPosition(_target, _zoom, _tilt, _bearing);
        }
    }

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(Bitmap bitmap, float hue, int resourceId)
        {
            Bitmap = bitmap;
            Hue = hue;
            ResourceId = resourceId;
        }

        public Bitmap Bitmap { get; }

        public float Hue { get; }

        public int ResourceId { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public const float HueRed = 0f;
        public const float HueOrange = 30f;
        public const float HueYellow = 60f;
        public const float HueGreen = 120f;
        public const float HueCyan = 180f;
        public const float HueAzure = 210f;
        public const float HueBlue = 240f;
        public const float HueViolet = 270f;
        public const float HueMagenta = 300f;
        public const float HueRose = 330f;

        public static BitmapDescriptor FromBitmap(Bitmap image) => new BitmapDescriptor(image, 0, 0);

        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(null, 0, resourceId);

        public static BitmapDescriptor DefaultMarker() => new BitmapDescriptor(null, HueRed, 0);

        public static BitmapDescriptor DefaultMarker(float hue) => new BitmapDescriptor(null, hue, 0);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public bool Draggable { get; private set; }

        public bool Visible { get; private set; } = true;

        public float ZIndex { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions Draggable_(bool draggable)
        {
            Draggable = draggable;
            return this;
        }

        public MarkerOptions InvokeZIndex(float zIndex)
        {
            ZIndex = zIndex;
            return this;
        }

        /// <summary>
        /// Anchor, Flat, Alpha and Rotation ignore their arguments and return the options
        /// unchanged, unlike Maps, which stores them for the marker.
        /// </summary>
        public MarkerOptions Anchor(float u, float v) => this;

        public MarkerOptions Flat(bool flat) => this;

        public MarkerOptions Alpha(float alpha) => this;

        public MarkerOptions Rotation(float rotation) => this;
    }

    /// <summary>A marker on a map: it keeps what it was made with and what is set on it.</summary>
    public sealed class Marker : Java.Lang.Object
    {
        readonly Action<Marker> _remove;

        internal Marker(MarkerOptions options, string id, Action<Marker> remove)
        {
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
            Draggable = options.Draggable;
            Visible = options.Visible;
            ZIndex = options.ZIndex;
            _remove = remove;
        }

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public BitmapDescriptor Icon { get; private set; }

        public bool Draggable { get; set; }

        public bool Visible { get; set; }

        public float ZIndex { get; set; }

        public float Alpha { get; set; } = 1f;

        public float Rotation { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public bool IsInfoWindowShown { get; private set; }

        public void SetIcon(BitmapDescriptor iconDescriptor) => Icon = iconDescriptor;

        public void SetPosition(LatLng latlng) => Position = latlng;

        public void SetTitle(string title) => Title = title;

        public void ShowInfoWindow() => IsInfoWindowShown = true;

        public void HideInfoWindow() => IsInfoWindowShown = false;

        public void Remove() => _remove(this);
    }

    public class PolylineOptions : Java.Lang.Object
    {
        internal List<LatLng> PointsList { get; } = new List<LatLng>();

        public IList<LatLng> Points => PointsList;

        public float Width { get; private set; } = 10f;

        public int Color { get; private set; } = unchecked((int)0xFF000000);

        public PolylineOptions Add(LatLng point)
        {
            PointsList.Add(point);
            return this;
        }

        public PolylineOptions Add(params LatLng[] points)
        {
            PointsList.AddRange(points);
            return this;
        }

        public PolylineOptions AddAll(IEnumerable<LatLng> points)
        {
            PointsList.AddRange(points);
            return this;
        }

        public PolylineOptions InvokeWidth(float width)
        {
            Width = width;
            return this;
        }

        public PolylineOptions InvokeColor(int color)
        {
            Color = color;
            return this;
        }

        /// <summary>
        /// Geodesic and Clickable are ignored in this stub, unlike Maps, which keeps them on the
        /// polyline options.
        /// </summary>
        public PolylineOptions Geodesic(bool geodesic) => this;

        public PolylineOptions Clickable(bool clickable) => this;
    }

    public sealed class Polyline : Java.Lang.Object
    {
        readonly Action<Polyline> _remove;

        internal Polyline(PolylineOptions options, Action<Polyline> remove)
        {
            Points = new List<LatLng>(options.PointsList);
            Width = options.Width;
            Color = options.Color;
            _remove = remove;
        }

        public IList<LatLng> Points { get; set; }

        public float Width { get; set; }

        public int Color { get; set; }

        public bool Visible { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public void Remove() => _remove(this);
    }

    public class CircleOptions : Java.Lang.Object
    {
        public LatLng CenterValue { get; private set; }

        public double RadiusValue { get; private set; }

        public CircleOptions InvokeCenter(LatLng center)
        {
            CenterValue = center;
            return this;
        }

        public CircleOptions InvokeRadius(double radius)
        {
            RadiusValue = radius;
            return this;
        }

        /// <summary>
        /// Stroke colour, fill colour and stroke width are dropped in this stub, unlike Maps, which
        /// keeps them on the circle options.
        /// </summary>
        public CircleOptions InvokeStrokeColor(int color) => this;

        public CircleOptions InvokeFillColor(int color) => this;

        public CircleOptions InvokeStrokeWidth(float width) => this;
    }

    public sealed class Circle : Java.Lang.Object
    {
        readonly Action<Circle> _remove;

        internal Circle(CircleOptions options, Action<Circle> remove)
        {
            Center = options.CenterValue;
            Radius = options.RadiusValue;
            _remove = remove;
        }

        public LatLng Center { get; set; }

        public double Radius { get; set; }

        public void Remove() => _remove(this);
    }

    public sealed class MapStyleOptions : Java.Lang.Object
    {
        public MapStyleOptions(string json)
        {
            Json = json;
        }

        public string Json { get; }

        /// <summary>
        /// The style text is the resource's entry name rather than the JSON read from the raw
        /// resource, as Maps does.
        /// </summary>
        public static MapStyleOptions LoadRawResourceStyle(Context context, int resourceId) => new MapStyleOptions(context.Resources.GetResourceEntryName(resourceId));
    }

    public class StreetViewPanoramaCamera : Java.Lang.Object
    {
        public StreetViewPanoramaCamera(float zoom, float tilt, float bearing)
        {
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }
    }

    public class StreetViewPanoramaLocation : Java.Lang.Object
    {
        public LatLng Position { get; set; }

        public string PanoId { get; set; }
    }
}

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            Apply = apply;
        }

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(c => new CameraPosition(latLng, c.Zoom, c.Tilt, c.Bearing));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom, c.Tilt, c.Bearing));

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(c => cameraPosition);

        /// <summary>
        /// Only the target moves to the box's centre, and zoom, tilt and bearing are kept, unlike
        /// Maps, which picks a zoom that fits the box inside the padding.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(c => new CameraPosition(bounds.Center, c.Zoom, c.Tilt, c.Bearing));

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding) => NewLatLngBounds(bounds, padding);

        public static CameraUpdate ZoomTo(float zoom) => new CameraUpdate(c => new CameraPosition(c.Target, zoom, c.Tilt, c.Bearing));

        /// <summary>
        /// ZoomIn and ZoomOut add or subtract 1 with no clamp, unlike Maps, which keeps zoom
        /// between the minimum and maximum levels, so zoom 2 followed by ZoomOut gives 1 here.
        /// </summary>
        public static CameraUpdate ZoomIn() => new CameraUpdate(c => new CameraPosition(c.Target, c.Zoom + 1, c.Tilt, c.Bearing));

        public static CameraUpdate ZoomOut() => new CameraUpdate(c => new CameraPosition(c.Target, c.Zoom - 1, c.Tilt, c.Bearing));
    }

    public sealed class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; }

        public bool ZoomControlsEnabled { get; set; }

        public bool CompassEnabled { get; set; } = true;

        public bool MapToolbarEnabled { get; set; } = true;

        public bool ScrollGesturesEnabled { get; set; } = true;

        public bool ZoomGesturesEnabled { get; set; } = true;

        public bool RotateGesturesEnabled { get; set; } = true;

        public bool TiltGesturesEnabled { get; set; } = true;

        public void SetAllGesturesEnabled(bool enabled)
        {
            ScrollGesturesEnabled = enabled;
            ZoomGesturesEnabled = enabled;
            RotateGesturesEnabled = enabled;
            TiltGesturesEnabled = enabled;
        }
    }

    /// <summary>A map: it draws nothing; it keeps its markers, lines, circles and camera.</summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        readonly List<Marker> _markers = new List<Marker>();
        readonly List<Polyline> _polylines = new List<Polyline>();
        readonly List<Circle> _circles = new List<Circle>();
        int _nextMarker;
        IOnMarkerClickListener _markerClickListener;
        IOnMapClickListener _mapClickListener;
        IOnCameraIdleListener _cameraIdleListener;

        internal GoogleMap()
        {
        }

        public IReadOnlyList<Marker> Markers => _markers.ToList();

        public IReadOnlyList<Polyline> Polylines => _polylines.ToList();

        public IReadOnlyList<Circle> Circles => _circles.ToList();

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2f, 0, 0);

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        public bool TrafficEnabled { get; set; }

        public bool BuildingsEnabled { get; set; }

        public bool IndoorEnabled { get; set; }

        public int MapType { get; set; } = MapTypeNormal;

        /// <summary>
        /// Both zoom limits are fixed values in this stub, unlike Maps, where they depend on the
        /// map type and location.
        /// </summary>
        public float MaxZoomLevel => 21f;

        public float MinZoomLevel => 2f;

        public MapStyleOptions Style { get; private set; }

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public event EventHandler<MapClickEventArgs> MapClick;

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public event EventHandler CameraIdle;

        public event EventHandler<CameraChangeEventArgs> CameraChange;

        public event EventHandler<MyLocationButtonClickEventArgs> MyLocationButtonClick;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options, "m" + _nextMarker++, m => _markers.Remove(m));
            _markers.Add(marker);
            return marker;
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var line = new Polyline(options, p => _polylines.Remove(p));
            _polylines.Add(line);
            return line;
        }

        public Circle AddCircle(CircleOptions options)
        {
            var circle = new Circle(options, c => _circles.Remove(c));
            _circles.Add(circle);
            return circle;
        }

        public void Clear()
        {
            _markers.Clear();
            _polylines.Clear();
            _circles.Clear();
        }

        /// <summary>
        /// The style is stored and true is always returned, unlike Maps, which returns false when
        /// the style cannot be parsed.
        /// </summary>
        public bool SetMapStyle(MapStyleOptions style)
        {
            Style = style;
            return true;
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(CameraPosition);
            CameraChange?.Invoke(this, new CameraChangeEventArgs(CameraPosition));
            _cameraIdleListener?.OnCameraIdle();
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }

        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        /// <summary>
        /// The move is applied at once and OnFinish runs before the call returns, unlike Maps,
        /// which animates over the duration and reports to the callback later.
        /// </summary>
        public void AnimateCamera(CameraUpdate update, int durationMs, ICancelableCallback callback)
        {
            MoveCamera(update);
            callback?.OnFinish();
        }

        public void AnimateCamera(CameraUpdate update, ICancelableCallback callback) => AnimateCamera(update, 0, callback);

        public void SetOnMarkerClickListener(IOnMarkerClickListener listener) => _markerClickListener = listener;

        public void SetOnMapClickListener(IOnMapClickListener listener) => _mapClickListener = listener;

        public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => _cameraIdleListener = listener;

        /// <summary>
        /// Padding and the info window adapter are ignored in this stub.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter)
        {
        }

        /// <summary>The user taps a marker.</summary>
        public bool ClickMarker(Marker marker)
        {
            if (_markerClickListener != null && _markerClickListener.OnMarkerClick(marker))
            {
                return true;
            }
            var args = new MarkerClickEventArgs(true, marker);
            if (MarkerClick != null)
            {
                MarkerClick(this, args);
                return args.Handled;
            }
            // The default only marks the info window as shown, unlike Maps, which also moves the
            // camera to the marker.
            marker.ShowInfoWindow();
            return false;
        }

        /// <summary>The user taps the map.</summary>
        public void ClickMap(LatLng point)
        {
            _mapClickListener?.OnMapClick(point);
            MapClick?.Invoke(this, new MapClickEventArgs(point));
        }

        public interface IOnMarkerClickListener : IJavaObject
        {
            bool OnMarkerClick(Marker marker);
        }

        public interface IOnMapClickListener : IJavaObject
        {
            void OnMapClick(LatLng point);
        }

        public interface IOnCameraIdleListener : IJavaObject
        {
            void OnCameraIdle();
        }

        public interface IOnCameraMoveListener : IJavaObject
        {
            void OnCameraMove();
        }

        public interface IOnInfoWindowClickListener : IJavaObject
        {
            void OnInfoWindowClick(Marker marker);
        }

        public interface ICancelableCallback : IJavaObject
        {
            void OnCancel();

            void OnFinish();
        }

        public interface IInfoWindowAdapter : IJavaObject
        {
            Android.Views.View GetInfoContents(Marker marker);

            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(bool handled, Marker marker)
            {
                Handled = handled;
                Marker = marker;
            }

            public bool Handled { get; set; }

            public Marker Marker { get; }
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point)
            {
                Point = point;
            }

            public LatLng Point { get; }
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position)
            {
                Position = position;
            }

            public CameraPosition Position { get; }
        }

        public class MyLocationButtonClickEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }
    }

    public interface IOnMapReadyCallback : IJavaObject
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public interface IOnStreetViewPanoramaReadyCallback : IJavaObject
    {
        void OnStreetViewPanoramaReady(StreetViewPanorama panorama);
    }

    public static class MapsInitializer
    {
        public static int Initialize(Context context) => 0;
    }

    /// <summary>A map view: GetMapAsync hands its map to the callback.</summary>
    public class MapView : FrameLayout
    {
        readonly GoogleMap _map = new GoogleMap();

        public MapView(Context context) : base(context)
        {
        }

        public MapView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        protected MapView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The map of this view (the host example reads its markers).</summary>
        public GoogleMap Map => _map;

        /// <summary>
        /// The callback runs at once, inside the call, unlike Maps, which delivers the map later on
        /// the main thread; the lifecycle methods below do nothing.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(_map);

        public void OnCreate(Bundle savedInstanceState)
        {
        }

        public void OnStart()
        {
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnStop()
        {
        }

        public void OnDestroy()
        {
        }

        public void OnLowMemory()
        {
        }

        public void OnSaveInstanceState(Bundle outState)
        {
        }
    }

    public class SupportMapFragment : Android.Support.V4.App.Fragment
    {
        readonly GoogleMap _map = new GoogleMap();

        public SupportMapFragment()
        {
        }

        protected SupportMapFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public static SupportMapFragment NewInstance() => new SupportMapFragment();

        public GoogleMap Map => _map;

        /// <summary>
        /// Like MapView, the fragment hands over its map synchronously.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(_map);

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new FrameLayout(inflater.Context);
    }

    public class MapFragment : Android.App.Fragment
    {
        readonly GoogleMap _map = new GoogleMap();

        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(_map);
    }

    /// <summary>A street view panorama: it keeps its position and settings.</summary>
    public sealed class StreetViewPanorama : Java.Lang.Object
    {
        internal StreetViewPanorama()
        {
        }

        public bool UserNavigationEnabled { get; set; } = true;

        public bool StreetNamesEnabled { get; set; } = true;

        public bool PanningGesturesEnabled { get; set; } = true;

        public bool ZoomGesturesEnabled { get; set; } = true;

        public Model.StreetViewPanoramaLocation Location { get; private set; }

        public Model.StreetViewPanoramaCamera PanoramaCamera { get; private set; } = new Model.StreetViewPanoramaCamera(0, 0, 0);

        public void SetPosition(LatLng position)
        {
            // The pano id is the text of the LatLng, not an id looked up by Maps; the radius
            // overload below ignores its radius, and AnimateTo ignores its duration.
            Location = position == null ? null : new Model.StreetViewPanoramaLocation { Position = position, PanoId = position.ToString() };
        }

        public void SetPosition(LatLng position, int radius) => SetPosition(position);

        public void SetPosition(string panoId) => Location = new Model.StreetViewPanoramaLocation { PanoId = panoId };

        public void AnimateTo(Model.StreetViewPanoramaCamera camera, long duration) => PanoramaCamera = camera;
    }

    public class StreetViewPanoramaView : FrameLayout
    {
        readonly StreetViewPanorama _panorama = new StreetViewPanorama();

        public StreetViewPanoramaView(Context context) : base(context)
        {
        }

        public StreetViewPanoramaView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected StreetViewPanoramaView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public StreetViewPanorama Panorama => _panorama;

        readonly List<IOnStreetViewPanoramaReadyCallback> _pendingCallbacks = new List<IOnStreetViewPanoramaReadyCallback>();
        bool _created;

        /// <summary>As on Android, the panorama is handed over once the view is created (OnCreate), not within the call.</summary>
        public void GetStreetViewPanoramaAsync(IOnStreetViewPanoramaReadyCallback callback)
        {
            if (_created)
            {
                callback.OnStreetViewPanoramaReady(_panorama);
            }
            else
            {
                _pendingCallbacks.Add(callback);
            }
        }

        public void OnCreate(Bundle savedInstanceState)
        {
            _created = true;
            foreach (var callback in _pendingCallbacks)
            {
                callback.OnStreetViewPanoramaReady(_panorama);
            }
            _pendingCallbacks.Clear();
        }

        public void OnResume()
        {
        }

        public void OnPause()
        {
        }

        public void OnDestroy()
        {
        }

        public void OnLowMemory()
        {
        }

        public void OnSaveInstanceState(Bundle outState)
        {
        }
    }
}
