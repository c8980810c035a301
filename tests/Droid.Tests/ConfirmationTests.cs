using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Xunit;

namespace Droid.Tests
{
    public class ConfirmationTests
    {
        [Fact]
        public async Task ADeliveryThatAsksForConfirmationListsItOnTheConfirmationScreenWhoseAdvanceReachesTheServer()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            if (Phone.TopViewModel() is LoginViewModel login)
            {
                login.User = "0010100042";
                login.Password = "ruta42";
                Phone.Menu("Continuar");
            }

            // Delivery 07 (confirmation "S"), delivered without signature.
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == "0010100000007") == true);
            Phone.Row<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView, item => (item as IServicePresentation)?.Id == "0010100000007").PerformClick();
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes[0].SelectedServices.Any(s => s.Id == "0010100000007"));
            Phone.View<Android.Views.View>(Resource.Id.Drawer_BaseView_OptionsFloatingActionButton).PerformClick();
            Phone.WaitFor<ServicesDetailViewModel>();
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");
            var signature = Phone.WaitFor<SignatureViewModel>(s => s.SelectedSignatureType != null && s.SignatureTypes?.Any(t => t.SignatureType is NoSignatureType) == true);
            Phone.View<SignatureViewPager>(Resource.Id.pager).SetCurrentItem(signature.SignatureTypes.IndexOf(signature.SignatureTypes.First(t => t.SignatureType is NoSignatureType)), true);
            Phone.Menu("Aceptar");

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
            Android.App.ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
