using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using Xunit;

namespace Application.Tests
{
    public class DeliveryTests
    {
        [Fact]
        public async Task ADeliveryRunsFromTheMainListToTheStoredOperation()
        {
            var main = await Courier.SignedInAsync();
            var (page, service) = await Courier.WaitForServiceAsync(main, "0010100001");

            // The list view adds the tapped service to the page's selection and runs its command.
            page.SelectedServices.Add(service);
            page.SelectItemCommand.Execute(service);
            var details = await Courier.AdvanceAsync<ServicesDetailViewModel>(main);
            var valorization = await Courier.AdvanceAsync<ValorizationViewModel>(details);
            var signature = await Courier.AdvanceAsync<SignatureViewModel>(valorization);
            signature.SelectedSignatureType = signature.SignatureTypes.First(t => t.SignatureType is NoSignatureType);
            await Courier.AdvanceAsync<MainViewModel>(signature);

            var stored = await MobileOperationsList.Instance.GetOperationsToSendAsync();
            Assert.Contains(stored, o => o.OperationType == OperationTypeEnum.FinalizedMobileOperationDelivery && o.Parameters.Contains("0010100001"));
        }
    }
}
