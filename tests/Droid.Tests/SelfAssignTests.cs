using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class SelfAssignTests
    {
        [Fact]
        public async Task ABarcodeTypedOnTheSelfAssignmentIsAcceptedWithTheKeyboardsDoneAndTheServerAssignsIt()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // Assign Deliveries from the driver's main menu opens the self-assignment.
            var host = Phone.OpenDriversMenu();
            host.ProcessOptionCommand.Execute("AssignDeliveries");
            Phone.WaitFor<SelfAssignViewModel>();

            // The driver types the barcode and presses the keyboard's done: the service is added.
            var barcode = Phone.ViewsIn<EditText>(Phone.View<FragmentViewPager>(Resource.Id.externalViewPager, p => Phone.ViewsIn<EditText>(p).Any())).First();
            barcode.RequestFocus();
            barcode.Text = "E001010010100000012";
            barcode.OnEditorAction(ImeAction.Done);
            Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes?.FirstOrDefault()?.Assignments?.Any() == true);
            // The app says the barcode is right; the driver closes the message, then accepts.
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.Menu("Aceptar");

            var assigned = Phone.ServerService("0010100000012", s => (string)s["AssignedMessengerID"] == "00042");
            Assert.Equal("00042", (string)assigned["AssignedMessengerID"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }
    }
}
