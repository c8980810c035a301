using System.Threading.Tasks;
using Android.App;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class DetailsTests
    {
        [Fact]
        public async Task ABarcodeTypedOnTheDetailsIsAnsweredAndBackLeavesThemThroughTheirViewModel()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.OpenDetails("0010100000005");

            // A barcode typed by hand that is no service's is answered under the field.
            Phone.Type(Resource.Id.ETScanNumber, "E0010");
            Phone.WaitFor<ServicesDetailViewModel>(d => d.BarcodeValid == false && d.BarcodeErrorMessage != null);

            // The phone's back runs the details' own back, which cancels the execution for the main list.
            ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();

            Phone.LogOff();
        }
    }
}
