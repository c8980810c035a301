using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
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
    }
}
