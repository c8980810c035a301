using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Maps.Model;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid.Views.Maps;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;

namespace Droid.Tests
{
    public class DirectionsTests
    {
        [Fact]
        public async Task SolvingADeliveryWithoutPositionSendsThePlaceFoundToTheServer()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();
            // Solving counts the open groups' services: after a planned route the service stands in the unplanned
            // group, which the driver opens once the downloads after signing in, which rebuild the list, are done.
            var solve = texts.GetText(Constants.OPTIONBASE_SOLVEDIRECTION.ResourceKey);
            var sync = await PelviDor.Mobile.Business.Logic.Sync.Synchronization.Instance;
            Phone.WaitFor<MainServicesViewModel>(m =>
            {
                var group = sync.IsSyncing ? null : m.ServiceTypes?.FirstOrDefault()?.GroupedServices?.FirstOrDefault(g => g.ChildrenAsObservable.Any(s => s.Id == "0010100000011"));
                if (group == null)
                {
                    return false;
                }
                group.IsExpanded = true;
                var top = ActivityThread.Current.TopActivity;
                top.InvalidateOptionsMenu();
                return Enumerable.Range(0, top.OptionsMenu.Size()).Any(i => top.OptionsMenu.GetItem(i).TitleFormatted?.ToString() == solve);
            });
            Phone.Menu(solve);

            // The points' pager shows the first point, the service the driver solves.
            Phone.WaitFor<SolveDirectionsViewModel>(s => s.SelectedMapPoint?.Number == "0010100000011");
            var screen = ((Android.Support.V4.App.FragmentActivity)ActivityThread.Current.TopActivity).SupportFragmentManager.Fragments.OfType<SolveDirectionsView>().Single();
            screen._placeAutocompleteFragment.SelectPlace(Google.Places.Place.InvokeBuilder().SetId("street-calle-mayor")
                .SetAddress("Calle Mayor, 28013 Madrid, España").SetLatLng(new LatLng(40.4155, -3.7075)).Build());
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));

            // Back on the main list, whose menu logs off for the next test.
            Phone.WaitFor<MainServicesViewModel>();
            var solved = Phone.ServerService("0010100000011", s => s["Latitud"] != null);
            Assert.Equal(40.4155, (double)solved["Latitud"], 4);
            Phone.LogOff();
        }
    }
}
