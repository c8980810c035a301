using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Xunit;

namespace Droid.Tests
{
    public class IncidentTests
    {
        [Fact]
        public async Task AnIncidentAcceptedFromTheDetailsClosesItsScreenForTheMainList()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.OpenDetails("0010100000003");
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => item != null).PerformClick();
            Phone.WaitFor<AnomalyViewModel>();

            // The incident is saved and its screen gives way to the main list.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();

            // The driver logs off from the main menu, as the other tests find the app.
            Phone.LogOff();
        }
    }
}
