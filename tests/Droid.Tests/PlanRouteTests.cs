/*
 * Drives route planning from the main services list. A shared helper sets a fixed position, plans
 * a route, ticks the check box for addresses without a position, and accepts the confirmation. One
 * test then checks that the planner service holds stops. Another drags the first stop two rows
 * down, accepts, and checks that the saved stops follow the new order. The third opens the planned
 * route's map, turns its pager to the second stop, and checks that page's arrival time, title and
 * street view position.
 */
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels.Maps;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;

namespace Droid.Tests
{
    public class PlanRouteTests
    {
        [Fact]
        public async Task TheDriverTicksTheUnsolvedAddressesAndTheRouteAcceptedFromTheMenuIsSaved()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            PlanRoute(texts);
            // The planner service is asked directly, so the check covers what was saved and not
            // what a screen shows.
            Assert.True(await Mvx.IoCProvider.Resolve<IRoutePlannerService>().StopsExistAsync());

            // The driver logs off from the main menu, as the other tests find the app.
            Phone.LogOff();
        }

        [Fact]
        public async Task TheDriverDragsAPlannedStopAndTheRouteKeepsTheNewOrder()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            // The planner is resolved up front and kept, so the saved stops can be read at the
            // end.
            var planner = Mvx.IoCProvider.Resolve<IRoutePlannerService>();
            Phone.SignIn();

            // A planned route to reorder.
            PlanRoute(texts);

            // The driver drags the first stop two rows down, plans the route in that order and accepts it.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_REORDERSTOPS.ResourceKey));
            // More than two stops are required so that the first one can move two rows.
            var reorder = Phone.WaitFor<ReorderPlannedRouteViewModel>(r => r.Stops?.Count > 2);
            // This keeps the id of the stop being dragged, so it can be found after the moves.
            var first = reorder.Stops[0].PlannedRouteStop.Id;
            var list = Phone.View<JalvaNex.Libraries.Droid.Support.V7.Components.Controls.DragSortSelectableRecyclerView>(Android.Views.View.NoId, l => l.ViewHolders.Count() > 2);
            // The drag helper is the list's single ItemTouchHelper among its item decorations, and
            // Single fails if there is none or more than one.
            var drag = Enumerable.Range(0, list.ItemDecorationCount).Select(list.GetItemDecorationAt).OfType<Android.Support.V7.Widget.Helper.ItemTouchHelper>().Single();
            // Two one-row moves carry the first stop to index 2: after 0→1 it sits at 1, and after
            // 1→2 it sits at 2.
            drag.Move(0, 1);
            drag.Move(1, 2);
            Assert.Equal(first, reorder.Stops[2].PlannedRouteStop.Id);
            // This records the order after the drag, which the saved stops must match.
            var order = reorder.Stops.Select(s => s.PlannedRouteStop.Id).ToList();
            Phone.Menu("Continuar");
            Phone.WaitFor<ConfirmRouteViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();
            // The stops read from the planner after confirming must follow that order, id for id.
            Assert.Equal(order, (await planner.GetStopsAsync()).Select(s => s.Id).ToList());

            Phone.LogOff();
        }

        [Fact]
        public async Task EachStopOfThePlannedRoutesMapShowsItsTimeAndTitleAndItsStreetView()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            PlanRoute(texts);

            // The map's pager shows the selected stop: its arrival time and title; its street view shows its position.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_MAPPLANROUTE.ResourceKey));
            // At least two stop points are required before the pager can be turned to index 1.
            Phone.WaitFor<PlannedRouteMapViewModel>(m => m.StopPoints?.Count > 1);
            Phone.View<FragmentViewPager>(Resource.Id.viewPagerMap).SetCurrentItem(1, true);
            // Turning the pager must select the matching stop point, which this wait checks by
            // reference.
            var stop = Phone.WaitFor<PlannedRouteMapViewModel>(m => m.SelectedMapPoint == m.StopPoints[1]).StopPoints[1];
            // The local function returns the pager's child view that belongs to the current page
            // object, or null while there is none.
            Android.Views.View Page(FragmentViewPager p) => p.ChildViews.FirstOrDefault(c => p.CurrentPageObject != null && p.Adapter.IsViewFromObject(c, p.CurrentPageObject));
            // The pager is taken only once its current page shows the stop's arrival time and
            // title, so the page found belongs to the selected stop.
            var page = Page(Phone.View<FragmentViewPager>(Resource.Id.viewPagerMap, p => Page(p) is Android.Views.View v
                && Phone.ViewsIn<TextView>(v).Any(t => t.Text == stop.ArrivalTime) && Phone.ViewsIn<TextView>(v).Any(t => t.Text == stop.Title)));
            Phone.ViewsIn<Button>(page).Single(b => b.Text == "Street View").PerformClick();
            Phone.WaitFor<StreetViewModel>();
            var panorama = Phone.View<BindableStreetViewPanoramaView>(Resource.Id.streetview_panorama);
            // The tuple comparison checks latitude and longitude together, exactly.
            Assert.Equal((stop.Latitud, stop.Longitud), (panorama.Panorama.Location.Position.Latitude, panorama.Panorama.Location.Position.Longitude));

            // Two Backs return from the street view to the map and then to the main list.
            Android.App.ActivityThread.Current.Back();
            Phone.WaitFor<PlannedRouteMapViewModel>();
            Android.App.ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// From the main list: Plan Route from here; two services have no position, so Continuar
        /// waits for the driver to tick that they stay out; then the confirmed route is accepted.
        /// </summary>
        private static void PlanRoute(ITextLanguageBinder texts)
        {
            // The list must have groups before Plan Route is picked from it.
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?.Any() == true);
            // The same position is set on both the platform location manager and the geolocator
            // plugin, so the two location sources agree.
            Android.Locations.LocationManager.SetHostLocation(40.4168, -3.7038);
            Plugin.Geolocator.CrossGeolocator.SetPosition(40.4168, -3.7038);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_PLANROUTE.ResourceKey));
            // The wait requires the screen to be visible and the unsolved-directions option to be
            // offered, and the check box then ticks that option.
            Phone.WaitFor<PlanRouteViewModel>(p => p.ViewVisible && p.AllowUnsolvedDirectionsOption);
            Phone.View<Android.Widget.CheckBox>(Android.Views.View.NoId).Checked = true;
            Phone.Menu("Continuar");
            Phone.WaitFor<ConfirmRouteViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            // Back on the main list, the helper leaves the route planned for the caller's checks.
            Phone.WaitFor<MainServicesViewModel>();
        }
    }
}
