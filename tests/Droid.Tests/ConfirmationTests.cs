using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views.InputMethods;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class ConfirmationTests
    {
        [Fact]
        public async Task ADeliveryThatAsksForConfirmationListsItOnTheConfirmationScreenWhoseAdvanceReachesTheServer()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();

            // Delivery 07 (confirmation "S"), delivered without signature.
            Phone.OpenDetails("0010100000007");
            Phone.FinishWithoutSignature();

            // The confirmation screen lists it; advancing and answering yes sends the confirmation.
            Phone.WaitFor<ServicesConfirmationViewModel>(c => c.Confirmations.Any(x => x.ServiceNumber == "0010100000007"));
            // "Llamar" hands the confirmation's phone to the phone's dialer.
            var shown = ActivityThread.Current.Shown.Count;
            Phone.View<Button>(Android.Views.View.NoId, b => b.Text == "Llamar" && b.IsShown).PerformClick();
            Phone.WaitFor<ServicesConfirmationViewModel>(c => ActivityThread.Current.Shown.Skip(shown).Any(m => m.Kind == "intent"));
            var dial = Assert.Single(ActivityThread.Current.Shown.Skip(shown), m => m.Kind == "intent");
            Assert.Equal((Android.Content.Intent.ActionDial, "tel:900100300"), (dial.Title, dial.Text));
            Phone.Menu("Continuar");
            Phone.WaitForDialog().ClickItem(0);
            Phone.WaitFor<MainServicesViewModel>();
            var sent = false;
            for (var waited = 0; waited < 600 && !sent; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                sent = File.Exists(Phone.ServerStateFile) && File.ReadAllText(Phone.ServerStateFile).Contains("\"OperationType\": \"DeliveryConfirmation\"");
            }
            Assert.True(sent);

            // The driver logs off (the tests share the app).
            Phone.LogOff();
        }

        [Fact]
        public async Task ConfirmPickingsGoesOnToTheExecutionWhoseFinishReachesTheServer()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();

            // Confirm Pickings from the driver's main menu opens its self-assignment.
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute("ZPlatformConfirmation");
            Phone.WaitFor<SelfAssignViewModel>();

            // The driver types picking 06's barcode (the keyboard's done reads it) and closes the app's message.
            var barcode = Phone.ViewsIn<EditText>(Phone.View<FragmentViewPager>(Resource.Id.externalViewPager, p => Phone.ViewsIn<EditText>(p).Any())).First();
            barcode.RequestFocus();
            barcode.Text = "R001010010100000006";
            barcode.OnEditorAction(ImeAction.Done);
            Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes?.FirstOrDefault()?.Assignments?.Any() == true);
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);

            // "Continuar" goes on to the amounts and the signature: the picking is finished there.
            Phone.FinishWithoutSignature();

            var picked = Phone.ServerService("0010100000006", s => (string)s["CurrentState"] == "FIR");
            Assert.Equal("FIR", (string)picked?["CurrentState"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }
    }
}
