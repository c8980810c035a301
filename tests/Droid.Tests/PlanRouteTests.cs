using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using Xunit;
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

            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?.Any() == true);
            Android.Locations.LocationManager.SetHostLocation(40.4168, -3.7038);
            Plugin.Geolocator.CrossGeolocator.SetPosition(40.4168, -3.7038);
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_PLANROUTE.ResourceKey));

            // Two services have no position: Continuar waits for the driver to tick that they stay out.
            Phone.WaitFor<PlanRouteViewModel>(p => p.ViewVisible && p.AllowUnsolvedDirectionsOption);
            Phone.View<Android.Widget.CheckBox>(Android.Views.View.NoId).Checked = true;
            Phone.Menu("Continuar");
            Phone.WaitFor<ConfirmRouteViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();
            Assert.True(await Mvx.IoCProvider.Resolve<IRoutePlannerService>().StopsExistAsync());

            // The driver logs off from the main menu, as the other tests find the app.
            Phone.LogOff();
        }
    }
}
