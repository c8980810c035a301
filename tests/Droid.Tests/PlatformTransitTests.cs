using System.Threading.Tasks;
using Android.Content;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class PlatformTransitTests
    {
        [Fact]
        public async Task MarkPickingsRefusesADeliveryAndMarksThePickingWithTheOperationChosen()
        {
            await Phone.EnsureStartedAsync();
            OpenSelfAssignment("ZPlatformCollectedPackageCollector");

            // A delivery is no picking: the app says so and lists nothing.
            Phone.Menu("Barcode Reader");
            Phone.Scan("E001010010100000050");
            Assert.Equal("Service Assignment Controller Invalid Service Type: MarkPickings", Phone.WaitForDialog().MessageText);
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);

            // The picking is read; the spinner shows the profile's operation (PPL); Continuar opens
            // its details and Accept sends it.
            Phone.Menu("Barcode Reader");
            Phone.Scan("R001010010100000051");
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.Menu("Continuar");
            Phone.Menu("Accept");

            var marked = Phone.ServerService("0010100000051", s => (string)s["MarkedState"] == "PPL");
            Assert.Equal("PPL", (string)marked?["MarkedState"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task VehicleLoadTakesTheRouteScannedThenTheDeliveryAndTheServerLoadsItOnThatRoute()
        {
            await Phone.EnsureStartedAsync();
            OpenSelfAssignment("VehicleLoadInPlatform");

            // A route the driver has not is refused; the route and plate code chooses the route.
            Phone.Menu("Barcode Reader");
            Phone.Scan("R0000209M4567MNO");
            Assert.Equal("Invalid Code: R0000209M4567MNO", Phone.WaitForDialog().MessageText);
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.Menu("Barcode Reader");
            Phone.Scan("R0000201M4567MNO");
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.Menu("Barcode Reader");
            Phone.Scan("E001010010100000050");
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.Menu("Aceptar");

            var loaded = Phone.ServerService("0010100000050", s => (string)s["VehicleRoute"] == "0000201");
            Assert.Equal("0000201", (string)loaded?["VehicleRoute"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// Signs in as the platform user (00046) and opens the self-assignment of a main menu option.
        /// </summary>
        private static void OpenSelfAssignment(string option)
        {
            Phone.SignIn("0010100046", "ruta46");
            Phone.WaitFor<MainServicesViewModel>();
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute(option);
            Phone.WaitFor<SelfAssignViewModel>();
        }
    }
}
