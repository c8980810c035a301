using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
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
            Phone.SignIn();

            // The delivery that collects 24.50: its details, its amounts, then the payment.
            Phone.OpenDetails("0010100000003");
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");

            // The driver picks Mymoid (as the list's row does), requests the order and asks whether it is paid.
            var payment = Phone.WaitFor<PaymentViewModel>(p => p.AvailablePaymentTypes.Any(t => t.PaymentType == MobilePaymentTypeEnum.Mymoid));
            // Its subtitle names what it collects for: one service, one volume.
            Assert.Equal(string.Format(texts.GetText("Label_Page_SubTitle_Payment_Delivery_Template"), 1, 1), payment.PageSubTitle);
            Assert.EndsWith("1 1", payment.PageSubTitle);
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
            Phone.LogOff();
        }
    }
}
