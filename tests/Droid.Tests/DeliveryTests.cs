using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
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
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == "0010100000001") == true);
            Phone.Row<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView, item => (item as IServicePresentation)?.Id == "0010100000001").PerformClick();
            // The driver sees the row selected before the action button.
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes[0].SelectedServices.Any(s => s.Id == "0010100000001"));
            Phone.View<Android.Views.View>(Resource.Id.Drawer_BaseView_OptionsFloatingActionButton).PerformClick();

            Phone.WaitFor<ServicesDetailViewModel>();
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");
            // The screen first shows its first signature type; the driver swipes to no signature.
            var signature = Phone.WaitFor<SignatureViewModel>(s => s.SelectedSignatureType != null && s.SignatureTypes?.Any(t => t.SignatureType is NoSignatureType) == true);
            Phone.View<SignatureViewPager>(Resource.Id.pager).SetCurrentItem(signature.SignatureTypes.IndexOf(signature.SignatureTypes.First(t => t.SignatureType is NoSignatureType)), true);
            Phone.Menu("Aceptar");
            Phone.WaitFor<MainServicesViewModel>();

            // The app's sync uploads the completed delivery.
            var delivered = Phone.ServerService("0010100000001", s => (string)s["CurrentState"] == "FIN");
            Assert.Equal("FIN", (string)delivered["CurrentState"]);
        }
    }
}
