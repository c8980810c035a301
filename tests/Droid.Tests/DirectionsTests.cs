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
            if (Phone.TopViewModel() is LoginViewModel login)
            {
                login.User = "0010100042";
                login.Password = "ruta42";
                Phone.Menu("Continuar");
            }
            var group = Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == "0010100000011") == true)
                .ServiceTypes[0].GroupedServices.First(g => g.ChildrenAsObservable.Any(s => s.Id == "0010100000011"));

            // Solving counts the open groups' services: after a planned route it stands in the unplanned group, which the driver opens.
            group.IsExpanded = true;
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_SOLVEDIRECTION.ResourceKey));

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
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
