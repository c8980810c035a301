using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Busines.Entities.Operation;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Xunit;

namespace Droid.Tests
{
    public class PaymentTests
    {
        [Fact]
        public async Task ADeliveryWithAnAmountToCollectOffersMymoidWhoseOrderStaysUnpaidAndTheAppSaysSo()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            if (Phone.TopViewModel() is LoginViewModel login)
            {
                login.User = "0010100042";
                login.Password = "ruta42";
                Phone.Menu("Continuar");
            }

            // The delivery that collects 24.50: its details, its amounts, then the payment.
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == "0010100000003") == true);
            Phone.Row<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView, item => (item as IServicePresentation)?.Id == "0010100000003").PerformClick();
            Phone.WaitFor<MainServicesViewModel>(m => m.ServiceTypes[0].SelectedServices.Any(s => s.Id == "0010100000003"));
            Phone.View<Android.Views.View>(Resource.Id.Drawer_BaseView_OptionsFloatingActionButton).PerformClick();
            Phone.WaitFor<ServicesDetailViewModel>();
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");

            // The driver picks Mymoid (as the list's row does), requests the order and asks whether it is paid.
            var payment = Phone.WaitFor<PaymentViewModel>(p => p.AvailablePaymentTypes.Any(t => t.PaymentType == MobilePaymentTypeEnum.Mymoid));
            payment.PaymentSelectedCommand.Execute(payment.AvailablePaymentTypes.First(t => t.PaymentType == MobilePaymentTypeEnum.Mymoid));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_REQUESTPAYMENT.ResourceKey));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRMPAYMENT.ResourceKey));

            Phone.WaitFor<PaymentViewModel>(p => p.Message == texts.GetText("Message_Payment_Code_ORDER_NOT_PAID"));
            Assert.False(payment.AvailableContextCommands.Single(o => o.Id == Constants.MENUITEMID_ADVANCE).IsActive);

            // The driver cancels the order, goes back to the list and logs off (the tests share the app).
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CANCELPAYMENT.ResourceKey));
            Phone.WaitFor<PaymentViewModel>(p => p.AllowPaymentRequest);
            Android.App.ActivityThread.Current.Back();
            Phone.WaitFor<ValorizationViewModel>();
            Android.App.ActivityThread.Current.Back();
            Phone.WaitFor<ServicesDetailViewModel>();
            Android.App.ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            var top = Android.App.ActivityThread.Current.TopActivity;
            top.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
