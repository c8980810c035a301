using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps
{
    /// <summary>
    /// The map of a planned route (ConfirmRouteView, PlannedRouteMapView, ReorderPlannedRouteView):
    /// the route's stops as BindableMapView markers, plus the line through the route's way points.
    /// The PlannedRouteMapView* target bindings registered in Setup feed it.
    /// </summary>
    public class PlannedRouteMapView : BindableMapView
    {
        /// <summary>
        /// Zooms BindableMapView uses for a shown location and for the default position.
        /// </summary>
        private const int ZoomShowLocationLevel = 16;
        private const int DefaultPositionZoomLevel = 7;

        private GoogleMap _map;
        private List<LatLng> _linePoints = new List<LatLng>();
        private Polyline _line;

        public delegate void SelectStopPointEvent(object sender, StopPoint point);

        /// <summary>
        /// Raised with the stop whose marker the user taps (null when it is no stop).
        /// </summary>
        public new event SelectStopPointEvent OnSelectMark;

        public PlannedRouteMapView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            base.OnSelectMark += (sender, point) => OnSelectMark?.Invoke(sender, point as StopPoint);
            GetMapAsync(new MapReadyCallback(OnPlannedRouteMapReady));
        }

        private void OnPlannedRouteMapReady(GoogleMap map)
        {
            _map = map;
            DrawLine();
        }

        /// <summary>
        /// Draws one marker per stop; the route line is drawn again over them, since filling the
        /// map clears it.
        /// </summary>
        public void FillUpMap(List<StopPoint> stopPoints)
        {
            // BindableMapView keys and titles its markers by the point's number, which a stop has
            // not: its title (its planned arrival) stands for it.
            stopPoints?.Where(p => p.Number == null).ToList().ForEach(p => p.Number = p.Title);
            FillUpMap(stopPoints?.Cast<Point>().ToList());
            DrawLine();
        }

        /// <summary>
        /// Replaces the route line by the one through these way points, in their order.
        /// </summary>
        public void SetLine(List<WayPoint> wayPoints)
        {
            _linePoints = (wayPoints ?? new List<WayPoint>()).Select(w => new LatLng(w.Latitud, w.Longitud)).ToList();
            DrawLine();
        }

        public void MoveCameraToLocation(double latitude, double longitude, bool showDefaultPosition)
        {
            var zoomLevel = showDefaultPosition ? DefaultPositionZoomLevel : ZoomShowLocationLevel;
            _map?.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(new LatLng(latitude, longitude), zoomLevel));
        }

        private void DrawLine()
        {
            if (_map == null)
            {
                return;
            }

            _line?.Remove();
            _line = null;
            if (_linePoints.Count < 2)
            {
                return;
            }

            _line = _map.AddPolyline(new PolylineOptions().AddAll(_linePoints).InvokeWidth(8f).InvokeColor(Android.Graphics.Color.Blue.ToArgb()));
        }

        private sealed class MapReadyCallback : Java.Lang.Object, IOnMapReadyCallback
        {
            private readonly Action<GoogleMap> _onReady;

            public MapReadyCallback(Action<GoogleMap> onReady)
            {
                _onReady = onReady;
            }

            public void OnMapReady(GoogleMap googleMap) => _onReady(googleMap);
        }
    }
}
