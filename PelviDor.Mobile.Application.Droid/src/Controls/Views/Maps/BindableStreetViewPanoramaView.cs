/*
 * Shows a Street View panorama at a position given as a "latitude;longitude" string. The
 * constructor requests the panorama asynchronously. ShowPosition parses the string and keeps the
 * result in _latlng. The ready callback enables navigation, street names and gestures, then moves
 * to the stored position.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Util;
using System;
using System.Linq;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.Maps
{
    /// <summary>
    /// The position set by ShowPosition is applied when the panorama becomes ready, so ShowPosition
    /// must be called before that callback.
    /// </summary>
    public class BindableStreetViewPanoramaView : StreetViewPanoramaView, IOnStreetViewPanoramaReadyCallback
    {
        private StreetViewPanorama _streetPanorama;
        private LatLng _latlng;

        public BindableStreetViewPanoramaView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            this.GetStreetViewPanoramaAsync(this);
        }

        public void OnStreetViewPanoramaReady(StreetViewPanorama panorama)
        {
            this._streetPanorama = panorama;
            this._streetPanorama.UserNavigationEnabled = true;
            this._streetPanorama.StreetNamesEnabled = true;
            this._streetPanorama.PanningGesturesEnabled = true;
            this._streetPanorama.ZoomGesturesEnabled = true;

            this._streetPanorama.SetPosition(_latlng);
        }

        public void ShowPosition(string position)
        {
            string[] currentGpsPosition = position.Split(';', StringSplitOptions.None);
            // Only a string with exactly two parts is used. "40.4;-3.7" passes, while "40.4" or
            // "1;2;3" leave _latlng unchanged.
            if (currentGpsPosition.Count() == 2)
            {
                double latitud = Convert.ToDouble(currentGpsPosition[0]);
                double longitud = Convert.ToDouble(currentGpsPosition[1]);

                _latlng = new LatLng(latitud, longitud);
            }
        }
    }
}
