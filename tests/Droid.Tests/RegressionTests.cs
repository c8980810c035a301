using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class RegressionTests
    {
        [Fact]
        public async Task RegressionStatesSendsTheReasonTheDriverChoseForTheServiceRead()
        {
            await Phone.EnsureStartedAsync();
            var page = ReadInRegressionStates("E001010010100000009");

            // The reason (the second, RPL) from the spinner shown (the point corners' is gone) and the notes under the list, then Aceptar.
            Phone.ViewsIn<Spinner>(page).Single(s => s.Visibility == ViewStates.Visible).PerformClick(1);
            Phone.ViewsIn<EditText>(page).Last().Text = "Cliente ausente";
            Phone.Menu("Aceptar");

            var regressed = Phone.ServerService("0010100000009", s => (string)s["RegressionState"] == "RPL");
            Assert.Equal("RPL", (string)regressed?["RegressionState"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        [Fact]
        public async Task RegressionStatesWithTheReasonUntouchedSendsTheFirstReason()
        {
            await Phone.EnsureStartedAsync();

            // The barcode read, the message closed and only the notes typed: the spinner shows its first reason, RAL.
            var page = ReadInRegressionStates("E001010010100000011");
            Phone.ViewsIn<EditText>(page).Last().Text = "Cliente ausente";
            Phone.Menu("Aceptar");

            var regressed = Phone.ServerService("0010100000011", s => (string)s["RegressionState"] == "RAL");
            Assert.Equal("RAL", (string)regressed?["RegressionState"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// Regression States from the driver's main menu opens its self-assignment; the driver types
        /// the service's barcode (the keyboard's done reads it) and closes the app's message.
        /// </summary>
        private static FragmentViewPager ReadInRegressionStates(string code)
        {
            Phone.SignIn();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute("UpdatePackagesDeliveryCourier");
            Phone.WaitFor<SelfAssignViewModel>();
            var page = Phone.View<FragmentViewPager>(Resource.Id.externalViewPager, p => Phone.ViewsIn<EditText>(p).Count() == 2);
            var barcode = Phone.ViewsIn<EditText>(page).First();
            barcode.RequestFocus();
            barcode.Text = code;
            barcode.OnEditorAction(ImeAction.Done);
            Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes?.FirstOrDefault()?.Assignments?.Any() == true);
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            return page;
        }
    }
}
