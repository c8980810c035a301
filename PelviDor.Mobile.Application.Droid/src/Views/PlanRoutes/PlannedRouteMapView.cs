/*
 * Shows a planned route in a fragment with a map and a view pager, placed in HostView's panel and
 * added to the back stack. It forwards each lifecycle step to the map control and sets up the
 * pager through the child fragment manager. A directions notification opens an external app
 * through a geo URI built from the message's coordinates and label.
 */
using System.Globalization;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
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
    [Register("pelvidor.mobile.application.droid.views.planroutes.PlannedRouteMapView")]
    public class PlannedRouteMapView : PelviDorHostedFragmentView<PlannedRouteMapViewModel>
    {
        /// <summary>
        /// Map control from the layout; null if the layout lacks the mapView id.
        /// </summary>
        private Controls.Views.PlannedRouteMaps.PlannedRouteMapView _mapView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _mapView = view.FindViewById<Controls.Views.PlannedRouteMaps.PlannedRouteMapView>(Resource.Id.mapView);
            // The map needs the saved state when it is created, so OnCreate is forwarded right
            // after the lookup.
            _mapView?.OnCreate(savedInstanceState);

            // Pager tabs are hosted as child fragments of this screen, a stop a page.
            SetChildFragmentManagerInViewPagerAdapter(view, Resource.Id.viewPagerMap, Resource.Layout.ViewPagerItem_PlannedRouteMap);

            return view;
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            SubscribeEvent<NotificationShowMapPointDirections>(OnShowMapPointDirections, "DEFAULT");
        }

        public override void OnResume()
        {
            base.OnResume();
            _mapView?.OnResume();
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

        Task OnShowMapPointDirections(NotificationShowMapPointDirections obj)
        {
            // Invariant culture keeps the decimal point a period, so 41.5 is never written as
            // 41,5, which would break the comma-separated pair.
            string lat = obj.Latitude.ToString(CultureInfo.InvariantCulture);
            string lon = obj.Longitude.ToString(CultureInfo.InvariantCulture);
            var coordinates = $"{lat},{lon}"; 
            // For example, latitude 41.5, longitude 2.1 and Number "A 12" give
            // geo:41.5,2.1?q=41.5,2.1(A+12), with spaces in the label turned into plus signs.
            var uri = Uri.Parse("geo:" + coordinates + "?q=" + coordinates + "(" + obj.Number.Replace(' ', '+') + ")");
            var intent = new Intent(Intent.ActionView, uri);
            try
            {
                // Throws ActivityNotFoundException when no installed app handles the geo URI.
                StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                // The failure is logged and the handler still completes normally.
                PelviDor.Mobile.Libraries.Logging.LoggingManager.Instance.ErrorAsync(ex);
            }
            return Task.FromResult(true);
        }
    }
}
