/*
 * Builds the amounts screen over an execution made from the given services and checks its totals.
 * ShowAmountsAsync registers the screen's presentation types, starts an execution for a fixed
 * messenger, puts each service under that execution with the test's service type and returns an
 * initialized ServiceAmountsPresentation. The tests then read Total and Amounts, toggle a
 * selection and read the totals again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Tests;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Presentation.Logic.Views.Amounts;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The amounts screen's totals, as ValorizationViewModel reads them from
    /// PresentationContainer.ServiceAmounts over the current execution.
    /// </summary>
    public class AmountsTotalsTests
    {
        /// <summary>
        /// Needs at least one service, because the execution is named after the first one.
        /// </summary>
        private static async Task<ServiceAmountsPresentation> ShowAmountsAsync(ServiceTypeEnum type, params ServiceExecution[] services)
        {
            await TestEnvironment.EnsureInitializedAsync();
            // As App.RegisterInterfaces registers the amounts screen's models.
            Mvx.IoCProvider.RegisterType<IAmountsPresentation, AmountsPresentation>();
            Mvx.IoCProvider.RegisterType<IFiscalIdPresentation, FiscalIdPresentation>();
            Mvx.IoCProvider.RegisterType<ITotalsPresentation, TotalsPresentation>();
            // The view models' ServicesFacade resolves (and so bootstraps) the services' flags.
            Mvx.IoCProvider.Resolve<IServiceBitFieldsManager>();
            // A previous test's execution ends with its services cleared, as ClearExecutionAsync does.
            CurrentExecution.Instance.Execution?.ServicesExecution.Clear();
            // The first service's number is passed both as the execution's service and as its last
            // argument, together with no point corners.
            await CurrentExecution.Instance.BeginExecutionAsync(services[0].ServiceNumber, type, "00042", services[0].ServiceNumber,
                Enumerable.Empty<PointCornerState>(), Enumerable.Empty<PointCorner>());
            foreach (var service in services)
            {
                // Both the service and its parent get the test's service type; a parent is created
                // when none was given, so that it can receive the type.
                service.ServiceType = type;
                service.Parent ??= new ServiceEntity { Number = service.ServiceNumber };
                service.Parent.ServiceType = type;
                CurrentExecution.Instance.Execution.ServicesExecution.Add(service.ServiceNumber, service);
            }

            var amounts = new ServiceAmountsPresentation("amounts-tests");
            // The totals are read only after InitializeAsync, which fills Amounts and Total from
            // the current execution.
            await amounts.InitializeAsync();
            return amounts;
        }

        [Fact]
        public async Task Totals_AddSelectedShippingCostsToAllRefunds_AndFollowTheSelection()
        {
            // S1 has its 5 shipping cost paid and 10 cash refund; S2 has a 3 shipping cost that is
            // not selected and a 2 refund. So the amount is 5, refunds are 10 + 2 = 12 and the
            // payment is 17.
            var amounts = await ShowAmountsAsync(ServiceTypeEnum.Delivery,
                new ServiceExecution { ServiceNumber = "S1", VolumesTotal = 2, VolumesProcessed = 2, ShippingCostSelectable = true, ShippingCostPaid = true, ShippingCostReference = 5m, ReembursementType = ServiceReimbursementTypeEnum.Cash, Reembursement = 10m },
                new ServiceExecution { ServiceNumber = "S2", VolumesTotal = 1, VolumesProcessed = 1, ShippingCostSelectable = true, ShippingCostReference = 3m, ReembursementType = ServiceReimbursementTypeEnum.Cash, Reembursement = 2m });

            Assert.Equal(5m, amounts.Total.TotalAmount);
            Assert.Equal(12m, amounts.Total.TotalReembursement);
            Assert.Equal(string.Format("{0:0.00}€", 17m), amounts.Total.FormattedTotalPayment);

            // Selecting S2 adds its 3 shipping cost, giving 5 + 3 = 8, and the payment becomes 8 +
            // 12 = 20 across the two selected services; the refunds count whether selected or not.
            await amounts.ToggleAmountsSelectionAsync(amounts.Amounts.Single(a => a.ServiceNumber == "S2"));

            Assert.Equal(8m, amounts.Total.TotalAmount);
            Assert.Equal(20m, amounts.Total.TotalPayment);
            Assert.Equal(2, amounts.Total.SelectedServices);
        }

        [Fact]
        public async Task PickingRefundsOfAServicesList_AreLeftOutOfTheTotals()
        {
            // P1's 7 is refunded through the services list, so only P2's cash 4 reaches the refund
            // and payment totals.
            var amounts = await ShowAmountsAsync(ServiceTypeEnum.Picking,
                new ServiceExecution { ServiceNumber = "P1", VolumesTotal = 1, VolumesProcessed = 1, ReembursementType = ServiceReimbursementTypeEnum.ServicesList, Reembursement = 7m },
                new ServiceExecution { ServiceNumber = "P2", VolumesTotal = 1, VolumesProcessed = 1, ReembursementType = ServiceReimbursementTypeEnum.Cash, Reembursement = 4m });

            Assert.Equal(4m, amounts.Total.TotalReembursement);
            Assert.Equal(4m, amounts.Total.TotalPayment);
        }

        [Fact]
        public async Task AServiceWhoseVolumesMustAllBeRead_ShowsTheErrorThatOpensTheVolumesReceived()
        {
            // Bit 8 of the delivery's sign types: every volume must be read before signing.
            var amounts = await ShowAmountsAsync(ServiceTypeEnum.Delivery,
                new ServiceExecution { ServiceNumber = "S3", VolumesTotal = 3, VolumesProcessed = 1, Parent = new ServiceEntity { Number = "S3", SignTypesAllowed = "100" } });

            // Only 1 of S3's 3 volumes has been processed, and its parent's sign types require
            // every volume to be read, so its amount shows the error.
            Assert.True(amounts.Amounts.Single().ShowError);
        }
    }
}
