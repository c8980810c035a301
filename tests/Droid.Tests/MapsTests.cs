using System.Linq;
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
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?.Any() == true);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SHOWMAPS.ResourceKey));

            // The services without a position are told first, when there are any.
            var maps = Phone.WaitFor<MapsViewModel>(m =>
            {
                (Dialog.Open.LastOrDefault(d => d.IsShowing) as AlertDialog)?.ClickButton((int)DialogButtonType.Positive);
                return m.MapPoints?.Count > 2;
            });
            var map = Phone.View<BindableMapView>(Resource.Id.maps_view_container, v => v.Map.Markers.Count == maps.MapPoints.Count);
            map.Map.ClickMarker(map.Map.Markers[2]);
            Assert.Equal(maps.MapPoints[2], maps.SelectedMapPoint);

            Phone.View<Android.Widget.Button>(Android.Views.View.NoId, b => b.Text == "Street View" && b.IsShown).PerformClick();
            Phone.WaitFor<StreetViewModel>();
            var panorama = Phone.View<BindableStreetViewPanoramaView>(Resource.Id.streetview_panorama);
            Assert.Equal(maps.MapPoints[2].Latitud.Value, panorama.Panorama.Location.Position.Latitude, 4);

            // Back to the maps, then to the main list, whose menu logs off for the next test.
            ActivityThread.Current.Back();
            Phone.WaitFor<MapsViewModel>();
            ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }
    }
}
