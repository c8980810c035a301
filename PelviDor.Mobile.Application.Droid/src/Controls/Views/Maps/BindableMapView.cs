/*
 * A Google map view that draws points as markers and keeps track of one selected point. Each
 * marker icon is made by rendering a bindable layout template for its point. The constructor reads
 * the template id and asks for the map asynchronously. OnMapReady then stores the map, hooks
 * marker taps and draws any points given before the map existed. Selection works through
 * IsSelected flags and paired point types: a tap or SetSelectedMark switches the old and new
 * points, re-renders both icons, centres the camera and raises OnSelectMark.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Util;
using Android.Views;
using PelviDor.Mobile.Application.Core.Models;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Application.Droid.Controls.ViewHolders;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross;
using MvvmCross.Converters;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.Maps
{
    public class BindableMapView : MapView, IOnMapReadyCallback
    {
        /// <summary>
        /// The top activity taken at construction. Its display metrics set the size used to render
        /// marker bitmaps.
        /// </summary>
        private Activity _currentTopActivity;

        /// <summary>
        /// A "latitude;longitude" pair read by MoveCameraToDefaultPosition, which always moves the
        /// camera to this position.
        /// </summary>
        public const string MADRID_POSITION = "40.420177;-3.703928";
        private LayoutInflater _layoutInflater;
        /// <summary>
        /// Gives the inflater to each binding context that inflates the marker template.
        /// </summary>
        private MvxSimpleLayoutInflaterHolder _holder;
        /// <summary>
        /// Null until OnMapReady. Calls through ?. do nothing before then.
        /// </summary>
        private GoogleMap _map;

        /// <summary>
        /// Zoom levels: 16 to centre on a point, 10 for the instant zoom in OnMapReady, and 7 for
        /// the default position or when showDefaultPosition is true.
        /// </summary>
        private int ZoomShowLocationLevel = 16;
        private int ZoomDefaultLevel = 10;
        private int EmptyZoomLevel = 10;
        private int _defaultPositionZoomLevel = 7;

        //Comunications
        public delegate void SelectMarkEvent(object sender, Point point);
        /// <summary>
        /// Raised after each selection change, with null when no point matched.
        /// </summary>
        public event SelectMarkEvent OnSelectMark;

        /// <summary>
        /// Layout id of the marker template, read from the markItemTemplate attribute. It is 0 if
        /// the styleable index field was missing.
        /// </summary>
        private int _markerTemplateId;
        /// <summary>
        /// The last non-null list given to FillUpMap. Selection state is kept on these Point
        /// objects.
        /// </summary>
        private List<Point> _points = new List<Point>();
        /// <summary>
        /// Markers keyed by point Number, so a point's icon can be replaced later.
        /// </summary>
        private Dictionary<string, Marker> _existingMarkers = new Dictionary<string, Marker>();
        /// <summary>
        /// The point chosen by the previous selection call. FillUpMap sets it back to null.
        /// </summary>
        private Point _lastSelectedPoint;

        public BindableMapView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            try
            {
                
                // The first use of BindableMapViewBindingResource.Instance runs its reflection
                // lookup of the resource ids.
                _markerTemplateId = MvvmCross.Platforms.Android.Binding.Views.MvxAttributeHelpers.ReadAttributeValue(
                    context,
                    attrs,
                    BindableMapViewBindingResource.Instance.BindableMapViewStylableGroupId,
                    BindableMapViewBindingResource.Instance.BindableMapViewMarkItemTemplate);

                var currentTopActivity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
                if (currentTopActivity != null)
                    MapsInitializer.Initialize(currentTopActivity.Activity.ApplicationContext);

                // The map arrives later through OnMapReady.
                this.GetMapAsync(this);

                _currentTopActivity = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;

                // One inflater and holder are reused for every marker render.
                _layoutInflater = (LayoutInflater)this.Context.GetSystemService(Context.LayoutInflaterService);
                _holder = new MvxSimpleLayoutInflaterHolder(_layoutInflater);
            }
            catch (Exception)
            {
                // Rethrown unchanged, so creating the view fails.
                throw;
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            this._map = googleMap;

            var currentTopActivity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
            if (currentTopActivity != null)
                MapsInitializer.Initialize(currentTopActivity.Activity.ApplicationContext);

            // Shows the device location layer and its button. The Maps SDK requires location
            // permission at runtime for this.
            this._map.MyLocationEnabled = true;
            this._map.UiSettings.MyLocationButtonEnabled = true;
            // Taps go to _map_MarkerClick, which handles them instead of the default marker
            // behaviour.
            this._map.MarkerClick += _map_MarkerClick;

            // The zoom is set instantly, then MoveCameraToDefaultPosition animates to the fallback
            // position.
            this._map.MoveCamera(CameraUpdateFactory.ZoomTo(ZoomDefaultLevel));
            MoveCameraToDefaultPosition();

            // Points given to FillUpMap before the map existed made no markers, because AddMarker
            // went through a null map. The empty marker dictionary shows this, and they are drawn
            // now.
            if (_points != null && _existingMarkers?.Count() == 0)
            {
                FillUpMap(_points);
            }
        }

        /// <summary>
        /// Replaces all markers with one per point in the list, then centres on the selected point
        /// or goes to the default position.
        /// </summary>
        public async void FillUpMap(List<Point> markers)
        {
            try
            {
                // A null argument keeps the previous list and leaves the map unchanged.
                _points = markers ?? _points;
                if (markers != null)
                {
                    // Removes all map objects and replaces the dictionary. Selection tracking
                    // starts again.
                    CleanMap();
                    _lastSelectedPoint = null;

                    _existingMarkers.Clear();
                    foreach (var point in markers)
                    {
                        // Points missing either coordinate stay in _points but get no marker.
                        if (point.Latitud != null)
                        {
                            if (point.Longitud != null)
                            {
                                var options = CreateMarkerOptions(point);

                                Marker marker = this._map?.AddMarker(options);
                                if (marker != null)
                                {
                                    // A second point with the same Number makes Add throw. The
                                    // catch logs it, and the remaining points and the camera move
                                    // are skipped.
                                    _existingMarkers.Add(point.Number, marker);
                                }
                            }
                        }
                    }

                    // The first point with IsSelected is centred at zoom 16. If none is flagged,
                    // the camera goes to the default position at zoom 7.
                    Point selectedPoint = _points.FirstOrDefault(a => a.IsSelected);
                    if (selectedPoint != null)
                    {
                        MoveCameraToSelectedPoint(selectedPoint);
                    }
                    else
                    {
                        MoveCameraToDefaultPosition();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown. The method is async void, so callers cannot
                // await it.
                await LoggingManager.Instance.ErrorAsync("FillUpMap", ex.Message.ToString());
            }
        }

        /// <summary>
        /// The point's Number becomes the marker title, which marker taps use to find the point
        /// again. The icon is the template rendered with the point as its binding context.
        /// </summary>
        private MarkerOptions CreateMarkerOptions(Point point)
        {
            try
            {
                // The inflated view and the rendered bitmap are disposed when the using blocks
                // end.
                using (var view = new MvxAndroidBindingContext(Context, _holder, point).BindingInflate(_markerTemplateId, null, false))
                using (var bitmapToReturn = GetBitmapFromView(view, _currentTopActivity))
                {
                    var markerOptions = new MarkerOptions();
                    markerOptions.SetTitle(point.Number);
                    // The casts need both coordinates to be present, and FillUpMap checks this
                    // before calling.
                    markerOptions.SetPosition(new LatLng((double)point.Latitud, (double)point.Longitud));
                    markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmapToReturn));
                    return markerOptions;
                }
            }
            catch (Exception ex)
            {
                // On failure, the error is logged and null is returned.
                LoggingManager.Instance.ErrorAsync("FillUpMap", ex.Message.ToString());
                return null;
            }
        }

        /// <summary>
        /// Renders a detached view into an ARGB_8888 bitmap. It sets WrapContent layout params,
        /// then measures and lays out the view against the display's pixel size. The bitmap gets
        /// the measured width and height.
        /// </summary>
        private static Android.Graphics.Bitmap GetBitmapFromView(View view, Activity activity)
        {
            DisplayMetrics metrics = new DisplayMetrics();
            activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
            var layoutParams = view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            try
            {
                view.Measure(metrics.WidthPixels, metrics.HeightPixels);

                view.Layout(0, 0, metrics.WidthPixels, metrics.HeightPixels);

                Android.Graphics.Bitmap bitmap = Android.Graphics.Bitmap.CreateBitmap(view.MeasuredWidth, view.MeasuredHeight, Android.Graphics.Bitmap.Config.Argb8888);
                using (var canvas = new Android.Graphics.Canvas(bitmap))
                {
                    view.Draw(canvas);
                }
                return bitmap;
            }
            finally
            {
                // Disposes the managed wrapper of the layout params created above.
                layoutParams?.Dispose();
            }
        }

        public void MoveCameraToSelectedPoint(Point selectedPoint, bool showDefaultPosition = false)
        {
            // Zoom 16 by default, or 7 when showDefaultPosition is true.
            var zoomLevel = !showDefaultPosition ? ZoomShowLocationLevel : _defaultPositionZoomLevel;
            // If either coordinate is missing, the camera does not move.
            if (selectedPoint.Latitud != null && selectedPoint.Longitud != null)
            {
                using (var center = CameraUpdateFactory.NewLatLngZoom(new LatLng((double)selectedPoint.Latitud, (double)selectedPoint.Longitud), zoomLevel))
                {
                    this._map?.AnimateCamera(center);
                }
            }
        }

        private void _map_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            // Marking the tap handled stops the map's default info window and camera move.
            e.Handled = true;
            // A marker without a title cannot be matched to a point.
            if (e.Marker.Title == null)
                return;

            var pointNumber = e.Marker.Title;
            // The previous selection is found through IsSelected, not through _lastSelectedPoint.
            _lastSelectedPoint = _points.FirstOrDefault(a => a.IsSelected);

            // UpdatePointType switches both ways. For example, the old point goes from
            // OriginSelected back to Origin and the tapped point goes from Parcel to
            // ParcelSelected. Tapping the point that is already selected switches the same object
            // twice, so it stays selected.
            if (_lastSelectedPoint != null)
                UpdatePointType(_lastSelectedPoint);

            var selectedPoint = _points.FirstOrDefault(a => a.Number == pointNumber);

            if (selectedPoint != null)
                UpdatePointType(selectedPoint);

            // Only points with the tapped Number keep IsSelected. All others are cleared.
            _points.ForEach(p => p.IsSelected = p.Number == pointNumber);

            // Icons are rendered again from the new types, so the marker images match the new
            // state.
            if (_lastSelectedPoint != null)
                RefreshMark(_lastSelectedPoint);
            if (selectedPoint != null)
                RefreshMark(selectedPoint);

            if (selectedPoint != null)
            {
                MoveCameraToSelectedPoint(selectedPoint);
            }

            // Raised even when no point matched the title; in that case the argument is null.
            OnSelectMark?.Invoke(this, selectedPoint);

            _lastSelectedPoint = selectedPoint;
        }

        public void CleanMap()
        {
            // Clears the map and starts an empty marker dictionary. _points and the selection
            // flags are left as they are.
            this._map?.Clear();
            this._existingMarkers = new Dictionary<string, Marker>();
        }

        /// <summary>
        /// Selects a point by its Number; point must not be null. The old selection comes from
        /// _lastSelectedPoint and is switched. The new one goes through UpdatePointToSelectedType,
        /// which only moves unselected types to selected. If the point is already the current
        /// selection, it is switched off and then set back to selected.
        /// </summary>
        public void SetSelectedMark(Point point)
        {
            if (_lastSelectedPoint != null)
            {
                UpdatePointType(_lastSelectedPoint);
            }
            // A Number not found in _points clears every IsSelected flag and raises OnSelectMark
            // with null.
            var selectedPoint = _points.FirstOrDefault(a => a.Number == point.Number);
            _points.ForEach(p => p.IsSelected = p.Number == point.Number);

            if (_lastSelectedPoint != null)
            {
                RefreshMark(_lastSelectedPoint);
            }

            if (selectedPoint != null)
            {
                UpdatePointToSelectedType(selectedPoint);
                RefreshMark(selectedPoint);
            }

            if (selectedPoint != null)
            {
                MoveCameraToSelectedPoint(selectedPoint);
            }

            OnSelectMark?.Invoke(this, selectedPoint);

            _lastSelectedPoint = selectedPoint;
        }

        /// <summary>
        /// Renders the template again for the point's current state and replaces the icon of its
        /// marker. A point without a marker is still rendered, but nothing is shown.
        /// </summary>
        private void RefreshMark(Point point)
        {
            using (var view = new MvxAndroidBindingContext(Context, _holder, point).BindingInflate(_markerTemplateId, null, false))
            using (var bitmapToReturn = GetBitmapFromView(view, _currentTopActivity))
            {
                if (_existingMarkers.ContainsKey(point.Number))
                {
                    _existingMarkers[point.Number].SetIcon(BitmapDescriptorFactory.FromBitmap(bitmapToReturn));
                }
            }
        }

        /// <summary>
        /// Switches each plain type to its Selected form and each Selected form back to plain. Any
        /// other type is left unchanged.
        /// </summary>
        private void UpdatePointType(Point pointToUpdate)
        {
            switch (pointToUpdate.Type)
            {
                case PointTypeEnum.Origin:
                    pointToUpdate.Type = PointTypeEnum.OriginSelected;
                    break;
                case PointTypeEnum.Destination:
                    pointToUpdate.Type = PointTypeEnum.DestinationSelected;
                    break;
                case PointTypeEnum.Parcel:
                    pointToUpdate.Type = PointTypeEnum.ParcelSelected;
                    break;
                case PointTypeEnum.OriginSelected:
                    pointToUpdate.Type = PointTypeEnum.Origin;
                    break;
                case PointTypeEnum.DestinationSelected:
                    pointToUpdate.Type = PointTypeEnum.Destination;
                    break;
                case PointTypeEnum.ParcelSelected:
                    pointToUpdate.Type = PointTypeEnum.Parcel;
                    break;
            }
        }

        /// <summary>
        /// Works one way only: plain Origin, Destination and Parcel become selected. Types already
        /// selected, and any other type, stay as they are.
        /// </summary>
        private void UpdatePointToSelectedType(Point pointToUpdate)
        {
            switch (pointToUpdate.Type)
            {
                case PointTypeEnum.Origin:
                    pointToUpdate.Type = PointTypeEnum.OriginSelected;
                    break;
                case PointTypeEnum.Destination:
                    pointToUpdate.Type = PointTypeEnum.DestinationSelected;
                    break;
                case PointTypeEnum.Parcel:
                    pointToUpdate.Type = PointTypeEnum.ParcelSelected;
                    break;
            }
        }

        private void MoveCameraToDefaultPosition()
        {
            // Parsing uses the invariant culture, so the dot decimal separator is read correctly
            // in every locale.
            string[] defaultPosition = MADRID_POSITION.Split(';', StringSplitOptions.RemoveEmptyEntries);
            double latitud = Double.Parse(defaultPosition[0], System.Globalization.CultureInfo.InvariantCulture);
            double longitud = Double.Parse(defaultPosition[1], System.Globalization.CultureInfo.InvariantCulture);

            using (var center = CameraUpdateFactory.NewLatLngZoom(new LatLng(latitud, longitud), _defaultPositionZoomLevel))
            {
                this._map?.AnimateCamera(center);
            }
        }
    }

    /// <summary>
    /// Uses reflection to find the generated Resource.Styleable class and reads two values from it:
    /// the styleable group and the index of markItemTemplate.
    /// </summary>
    class BindableMapViewBindingResource
    {
        public int BindableMapViewMarkItemTemplate { get; private set; }
        public int[] BindableMapViewStylableGroupId { get; private set; }

        private BindableMapViewBindingResource()
        {
            // The Resource type must be in the same namespace as Setup inside the executable
            // assembly, or construction throws.
            var type = typeof(Setup);
            var the_namespace = type.Namespace;

            var mvxAndroidGlobals = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidGlobals>();
            var resource_type_name = the_namespace + ".Resource";
            var resourcesType = mvxAndroidGlobals.ExecutableAssembly.GetType(resource_type_name);
            if (resourcesType == null)
                throw new Exception("Unable to find resource type - " + resource_type_name);

            try
            {
                var stylable = resourcesType.GetNestedType("Styleable");
                // A missing group field returns the default 0, which cannot be cast to int[]. The
                // cast error is then reported as the general resource-id exception.
                this.BindableMapViewStylableGroupId = (int[])SafeGetFieldValue(stylable, "BindableMapView");
                this.BindableMapViewMarkItemTemplate = (int)SafeGetFieldValue(stylable, "BindableMapView_markItemTemplate");
            }
            catch (Exception)
            {
                throw new Exception("Error finding resource ids for MvvmCross.DeapBinding - please make sure ResourcesToCopy are linked into the executable");
            }
        }

        private static object SafeGetFieldValue(
            Type styleable,
            string fieldName)
        {
            return SafeGetFieldValue(styleable, fieldName, 0);
        }

        /// <summary>
        /// Logs a missing field and returns defaultValue. Fields are read as statics, with a null
        /// target.
        /// </summary>
        private static object SafeGetFieldValue(
            Type styleable,
            string fieldName,
            object defaultValue)
        {
            var field = styleable.GetField(fieldName);
            if (field == null)
            {
                PelviDorDroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => "Missing stylable field " + fieldName);
                return defaultValue;
            }
            return field.GetValue(null);
        }

        /// <summary>
        /// Created on first use of the class. An exception in the constructor comes out as a
        /// TypeInitializationException, and every later access fails the same way.
        /// </summary>
        public static readonly BindableMapViewBindingResource Instance =
           new BindableMapViewBindingResource();
    }
}
