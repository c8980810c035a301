/*
 * Shows a route confirmation map inside HostView's panel content and adds it to the back stack.
 * After the base inflates the view, it finds the map control and forwards the fragment lifecycle
 * calls to it. On resume it also asks the host activity to set its bottom sheet for this view. A
 * starting-point notification moves the map camera to the view model's starting coordinates.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.ViewModels;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace PelviDor.Mobile.Application.Droid.Views.PlanRoutes
{
    [MvxFragmentPresentation(
        typeof(HostViewModel),
        Resource.Id.HostPanelContent,
        true)]
    [Register("pelvidor.mobile.application.droid.views.planroutes.ConfirmRouteView")]
    public class ConfirmRouteView : PelviDorHostedFragmentView<ConfirmRouteViewModel>
    {
        /// <summary>
        /// Map control from the layout; null if the layout lacks the mapView id.
        /// </summary>
        private Controls.Views.PlannedRouteMaps.PlannedRouteMapView _mapView;

        public ConfirmRouteView():base()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _mapView = view.FindViewById<Controls.Views.PlannedRouteMaps.PlannedRouteMapView>(Resource.Id.mapView);
            // The map needs the saved state when it is created, so OnCreate is forwarded right
            // after the lookup.
            _mapView?.OnCreate(savedInstanceState);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            _mapView?.OnResume();

            ((HostView)Activity).SetBottomSheetBehaviour(nameof(ConfirmRouteView));
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();

            _mapView.OnLowMemory();
        }

        public override void OnPause()
        {
            base.OnPause();
            _mapView?.OnPause();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _mapView?.OnDestroy();
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationShowStartingPointMessage>(OnShowStartingPoint, "DEFAULT");
        }

        public Task OnShowStartingPoint(NotificationShowStartingPointMessage msg)
        {
            // Coordinates are read from the view model when the message arrives, so they must be
            // set before the message is published.
            this._mapView.MoveCameraToLocation(TypedViewModel.StartingPlaceLatitude, TypedViewModel.StartingPlaceLongitude, false);

            return Task.FromResult(true);
        }
    }

}
