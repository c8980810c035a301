using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Busines.Entities.Operation;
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
            if (Phone.TopViewModel() is LoginViewModel login)
            {
                login.User = "0010100042";
                login.Password = "ruta42";
                Phone.Menu("Continuar");
            }

            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == "0010100000003") == true);
            Phone.Row<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView, item => (item as IServicePresentation)?.Id == "0010100000003").PerformClick();
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes[0].SelectedServices.Any(s => s.Id == "0010100000003"));
            Phone.View<Android.Views.View>(Resource.Id.Drawer_BaseView_OptionsFloatingActionButton).PerformClick();
            Phone.WaitFor<ServicesDetailViewModel>();
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => item != null).PerformClick();
            Phone.WaitFor<AnomalyViewModel>();

            // The incident is saved and its screen gives way to the main list.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();

            // The driver logs off from the main menu, as the other tests find the app.
            Android.App.ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
