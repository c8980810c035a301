using System.Threading.Tasks;
using Android.Content;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class DeliveryTests
    {
        [Fact]
        public async Task AnEmptyUserIsRefusedWithItsMessageThenADeliveryGoesFromTheLoginToTheServer()
        {
            await Phone.EnsureStartedAsync();
            var login = Phone.WaitFor<LoginViewModel>();
            // The tests share the app, so the login's refusal comes first: an empty user shows its
            // message in the app's message box (the login may show the last user: the driver clears it;
            // the keyboard's done key signs in).
            Phone.Type(Resource.Id.multiAutoCompleteTextviewLoginNiss, "");
            Phone.Type(Resource.Id.loginViewPassword, "ruta42");
            Phone.View<Android.Widget.TextView>(Resource.Id.loginViewPassword).OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
            var dialog = Phone.WaitForDialog();
            Assert.Equal(login.TextSource.GetText("Message_Error_Login_EmptyCredentials"), dialog.MessageText);
            dialog.ClickButton((int)DialogButtonType.Positive);

            Phone.Type(Resource.Id.multiAutoCompleteTextviewLoginNiss, "0010100042");
            Phone.Type(Resource.Id.loginViewPassword, "ruta42");
            Phone.Menu("Continuar");

            // The driver taps the service in the list of deliveries, then the action button.
            Phone.OpenDetails("0010100000001");
            Phone.FinishWithoutSignature();
            Phone.WaitFor<MainServicesViewModel>();

            // The app's sync uploads the completed delivery.
            var delivered = Phone.ServerService("0010100000001", s => (string)s["CurrentState"] == "FIN");
            Assert.Equal("FIN", (string)delivered["CurrentState"]);
            Phone.LogOff();
        }
    }
}
