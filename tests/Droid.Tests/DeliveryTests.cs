using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using Xunit;

namespace Droid.Tests
{
    public class DeliveryTests
    {
        [Fact]
        public async Task ADeliveryGoesFromTheLoginThroughTheScreensToTheServer()
        {
            await Phone.EnsureStartedAsync();
            var login = Phone.WaitFor<LoginViewModel>();
            login.User = "0010100042";
            login.Password = "ruta42";
            Phone.Menu("Continuar");

            var services = Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == "0010100000001") == true);
            var page = services.ServiceTypes[0];
            var service = page.GroupedServices.SelectMany(g => g.ChildrenAsObservable).First(s => s.Id == "0010100000001");
            // The list view adds the tapped service to the page's selection and runs its command;
            // the advance button runs the main screen's advance option.
            page.SelectedServices.Add(service);
            page.SelectItemCommand.Execute(service);
            services.Parent.ProcessOptionCommand.Execute("MENUITEMID_ADVANCE");

            Phone.WaitFor<ServicesDetailViewModel>();
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");
            // The screen first shows its first signature type; then the driver swipes to no signature.
            var signature = Phone.WaitFor<SignatureViewModel>(s => s.SelectedSignatureType != null && s.SignatureTypes?.Any(t => t.SignatureType is NoSignatureType) == true);
            signature.SelectedSignatureType = signature.SignatureTypes.First(t => t.SignatureType is NoSignatureType);
            Phone.Menu("Aceptar");
            Phone.WaitFor<MainServicesViewModel>();

            // The app's sync uploads the completed delivery.
            var delivered = Phone.ServerService("0010100000001", s => (string)s["CurrentState"] == "FIN");
            Assert.Equal("FIN", (string)delivered["CurrentState"]);
        }
    }
}
