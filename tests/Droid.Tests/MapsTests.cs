using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;
using Resource = PelviDor.Mobile.Application.Droid.Resource;

namespace Droid.Tests
{
    public class MapsTests
    {
        [Fact]
        public async Task ATappedMarkerSelectsItsServiceWhoseStreetViewShowsItsPosition()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            OpenTheMap(texts);
            var maps = Phone.WaitFor<MapsViewModel>(m => m.MapPoints?.Count > 1);
            var map = Phone.View<BindableMapView>(Resource.Id.maps_view_container, v => v.Map.Markers.Count == maps.MapPoints.Count);
            var first = maps.MapPoints.IndexOf(maps.SelectedMapPoint);
            var tapped = first == 1 ? 0 : 1;
            map.Map.ClickMarker(map.Map.Markers[tapped]);
            Assert.Equal(maps.MapPoints[tapped], maps.SelectedMapPoint);

            // The street view of a point: its panorama shows the point's position.
            Phone.View<Android.Widget.Button>(Android.Views.View.NoId, b => b.Text == "Street View" && b.IsShown).PerformClick();
            var street = Phone.WaitFor<StreetViewModel>();
            var panorama = Phone.View<BindableStreetViewPanoramaView>(Resource.Id.streetview_panorama);
            Assert.Equal(street.MapPointPosition, $"{panorama.Panorama.Location.Position.Latitude};{panorama.Panorama.Location.Position.Longitude}");

            // Back to the maps, whose first selection the driver taps again, then to the main list.
            ActivityThread.Current.Back();
            Phone.WaitFor<MapsViewModel>();
            if (first >= 0)
            {
                map = Phone.View<BindableMapView>(Resource.Id.maps_view_container, v => v.Map.Markers.Count == maps.MapPoints.Count);
                map.Map.ClickMarker(map.Map.Markers[first]);
            }
            ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task AMarkerLeftOnTheMapWhenNoListIsGivenStillSelectsItsService()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            OpenTheMap(texts);
            var maps = Phone.WaitFor<MapsViewModel>(m => m.MapPoints?.Count > 1);
            var map = Phone.View<BindableMapView>(Resource.Id.maps_view_container, v => v.Map.Markers.Count == maps.MapPoints.Count);

            // No list leaves the markers in place, and a tap on one selects its service.
            map.FillUpMap(null);
            var tapped = maps.MapPoints.IndexOf(maps.SelectedMapPoint) == 1 ? 0 : 1;
            map.Map.ClickMarker(map.Map.Markers[tapped]);
            Assert.Equal(maps.MapPoints[tapped], maps.SelectedMapPoint);

            ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task ShowDirectionOnTheUsersMapOpensThePhonesMapOnce()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            // Another driver of the franchise has synced from the Puerta del Sol.
            lock (Phone.Server.Lock)
            {
                Phone.Server.Section("UsersGps")["0010100043"] = new JsonObject { ["UserId"] = "00043", ["Username"] = "0010100043", ["GpsInformation"] = "40.4168;-3.7038" };
                Phone.Server.Save();
            }
            OpenTheMap(texts);

            // The users' map: the driver taps the other driver's marker and asks for directions.
            Phone.WaitFor<MapsViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_VIEWUSERS.ResourceKey));
            var maps = Phone.WaitFor<MapsViewModel>(m => m.MapPoints?.Any(p => p.Number == "00043") == true);
            var map = Phone.View<BindableMapView>(Resource.Id.maps_view_container, v => v.Map.Markers.Count == maps.MapPoints.Count);
            map.Map.ClickMarker(map.Map.Markers[maps.MapPoints.IndexOf(maps.MapPoints.First(p => p.Number == "00043"))]);
            var shown = ActivityThread.Current.Shown.Count;
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SHOWADDRESS.ResourceKey));
            Phone.WaitFor<MapsViewModel>(m => ActivityThread.Current.Shown.Skip(shown).Any(s => s.Kind == "intent"));
            Assert.Equal("geo:40.4168,-3.7038?q=40.4168,-3.7038(00043)", Assert.Single(ActivityThread.Current.Shown.Skip(shown), s => s.Kind == "intent").Text);

            ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// Signs in and opens the map of the deliveries as the driver does.
        /// </summary>
        private static void OpenTheMap(ITextLanguageBinder texts)
        {
            Phone.SignIn();
            // The map shows the services of the open groups (a planned route leaves some closed): the driver opens them
            // once the sign-in's downloads, which build the groups again, are done.
            var main = Phone.WaitForSynced<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?.Any() == true);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SHOWMAPS.ResourceKey), () => main.ServiceTypes[0].GroupedServices.ToList().ForEach(g => g.IsExpanded = true));

            // The services without a position are told first, when there are any.
            if (main.ServiceTypes[0].GroupedServices.Where(g => g.IsExpanded).SelectMany(g => g.ChildrenAsObservable).Any(s => !s.HasGpsLocation))
            {
                Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            }
        }
    }
}
