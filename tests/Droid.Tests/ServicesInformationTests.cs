using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using View = Android.Views.View;
using Xunit;

namespace Droid.Tests
{
    public class ServicesInformationTests
    {
        [Fact]
        public async Task ServicesInformationShowsADeliveryFromTheServerAndItsReopenDeliveriesReopensItThere()
        {
            await Phone.EnsureStartedAsync();
            // 0010100046's profile turns on Reopen Deliveries on the services' information.
            Phone.SignIn("0010100046", "ruta46");

            // Services Information opens the details online; the driver types the code of a delivery
            // another driver finished, which is not on the phone: the app asks the server for it.
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute("PackageConsultation");
            Phone.WaitFor<ServicesDetailViewModel>(d => d.IsOnline);
            Phone.Type(Resource.Id.ETScanNumber, "E001010010100000060");
            Phone.View<Button>(View.NoId, b => b.Text == "Aceptar" && b.IsShown).PerformClick();
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.View<TextView>(View.NoId, t => t.Text?.StartsWith("Zapateria Fuencarral") == true && t.IsShown);

            // Its Reopen Deliveries opens the reopening with the service read; Aceptar reopens it on the server.
            Phone.Menu("Reopen Deliveries");
            Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes?.FirstOrDefault()?.Assignments?.Any() == true);
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.Menu("Aceptar");

            var reopened = Phone.ServerService("0010100000060", s => (string)s["CurrentState"] == "PEN");
            Assert.Equal("PEN", (string)reopened?["CurrentState"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }
    }
}
