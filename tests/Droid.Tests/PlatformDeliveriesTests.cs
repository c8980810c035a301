/*
 * Covers two options of the platform driver's self-assignment screen. Each test signs in as driver
 * 46, opens the option from the driver's menu, types a service barcode and accepts. It then reads
 * the server's copy of that service until the expected change appears. Picking in platform must
 * assign the service to 46 with final state 72, and marking must carry the driver's notes. Both
 * tests end on the main list, logged off.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.Views.InputMethods;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class PlatformDeliveriesTests
    {
        [Fact]
        public async Task PickInPlatformTakesADeliveryAtThePlatformAndTheServerGivesItToTheDriver()
        {
            await Phone.EnsureStartedAsync();
            TypeOnSelfAssignment("ZPlataformCardReader", "E001010010100000030");
            Phone.Menu("Aceptar");

            // The null-conditional reads below let a missing result fail the assertions instead of
            // throwing.
            var taken = Phone.ServerService("0010100000030", s => (string)s["AssignedMessengerID"] == "00046");
            Assert.Equal("00046", (string)taken?["AssignedMessengerID"]);
            Assert.Equal("72", (string)taken?["FinalState"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task MarkServicesSendsTheDriversNotesWithTheServiceRead()
        {
            await Phone.EnsureStartedAsync();
            var page = TypeOnSelfAssignment("PickupMileageFranchise", "R001010010100000036");

            // Aceptar is offered once there are notes, in the box under the list.
            Phone.ViewsIn<EditText>(page).Last().Text = "Recogida revisada";
            Phone.Menu("Aceptar");

            var marked = Phone.ServerService("0010100000036", s => (string)s["MarkNotes"] == "Recogida revisada");
            Assert.Equal("Recogida revisada", (string)marked?["MarkNotes"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// Signed in as the platform driver (46), the option of the driver's main menu opens its
        /// self-assignment; the driver types the service's barcode (the keyboard's done reads it) and
        /// closes the app's message.
        /// </summary>
        private static FragmentViewPager TypeOnSelfAssignment(string option, string code)
        {
            Phone.SignIn("0010100046", "ruta46");
            Phone.WaitFor<MainServicesViewModel>();
            // The option id is passed straight to the driver menu's command.
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute(option);
            Phone.WaitFor<SelfAssignViewModel>();
            // The pager is taken once it holds a text box, and its first one is the barcode field.
            var page = Phone.View<FragmentViewPager>(Resource.Id.externalViewPager, p => Phone.ViewsIn<EditText>(p).Any());
            var barcode = Phone.ViewsIn<EditText>(page).First();
            // The field is focused before the text and the Done action arrive, as with typed
            // entry.
            barcode.RequestFocus();
            barcode.Text = code;
            barcode.OnEditorAction(ImeAction.Done);
            // The wait ends once the first assignment type lists assignments, which are read from
            // the code.
            Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes?.FirstOrDefault()?.Assignments?.Any() == true);
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            // The page is returned so a caller can fill in more of its fields.
            return page;
        }
    }
}
