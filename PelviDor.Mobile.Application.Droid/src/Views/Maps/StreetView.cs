/*
 * Shows a Street View panorama for StreetViewModel inside the host's content frame. The panorama
 * view found in the layout gets OnCreate with the saved state. Each later fragment lifecycle
 * callback (resume, pause, low memory, destroy, save state) is forwarded to it after the base
 * call, as the Maps panorama view requires.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Graphics;
using Android.Gms.Maps.Model;
using AppCompat = Android.Support.V7.App;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;

using Android.Gms.Maps;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Presenters.Attributes;


namespace PelviDor.Mobile.Application.Droid.Views.Maps
{
	[MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.content_frame, true)]
	[Register("pelvidor.mobile.application.droid.views.maps.TesteView")]
	public class StreetView : PelviDor.Mobile.Application.Droid.Views.Base.PelviDorHostedFragmentView<StreetViewModel>
	{
		/// <summary>
		/// Null when the layout lacks the panorama id; every forwarding call uses ?. so that case
		/// is skipped.
		/// </summary>
		private BindableStreetViewPanoramaView _bindableStreetViewPanoramaView;

		public override void OnResume()
		{
			base.OnResume();
			_bindableStreetViewPanoramaView?.OnResume();
		}

		public override void OnLowMemory()
		{
			base.OnLowMemory();
            _bindableStreetViewPanoramaView?.OnLowMemory();
		}

		public override void OnPause()
		{
			base.OnPause();
            _bindableStreetViewPanoramaView?.OnPause();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
            _bindableStreetViewPanoramaView?.OnDestroy();
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
            _bindableStreetViewPanoramaView?.OnSaveInstanceState(outState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var v = base.OnCreateView(inflater, container, savedInstanceState);
            
            _bindableStreetViewPanoramaView = v.FindViewById<BindableStreetViewPanoramaView>(Resource.Id.streetview_panorama);

		    // OnCreate runs only when the view was found, and it must come before the forwarded
		    // OnResume.
		    if (_bindableStreetViewPanoramaView != null)
		    {
		        _bindableStreetViewPanoramaView.OnCreate(savedInstanceState);
		    }
		    
			return v;
		}
	}
}
