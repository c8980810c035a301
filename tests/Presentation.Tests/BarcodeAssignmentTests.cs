/*
 * Exercises ServiceAssignmentPresentation by scanning barcodes in different assignment modes and
 * reading the resulting Assignments. Before every test, InitializeAsync prepares the shared
 * environment, replaces the barcode reader and its feedback with test doubles and registers the
 * assignment presentation types. Each test initializes the presentation with an assignment type
 * and passes raw barcodes to ProcessBarcodeAsync. Assignments are keyed by service number: the
 * barcode without its first six characters.
 */
using System.Threading.Tasks;
using Business.Tests;
using JalvaNex.Plugins.Barcode;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// xUnit runs InitializeAsync before each test, so every test gets the doubles and
    /// registrations below.
    /// </summary>
    public class BarcodeAssignmentTests : IAsyncLifetime
    {
        public async Task InitializeAsync()
        {
            await TestEnvironment.EnsureInitializedAsync();
            // Doubles stand in for the reader and its feedback, so processing a barcode needs no
            // scanning hardware.
            Mvx.IoCProvider.RegisterSingleton<IBarcodeReadFeedback>(TestDouble<IBarcodeReadFeedback>.Create());
            Mvx.IoCProvider.RegisterSingleton<IBarcodeReader>(TestDouble<IBarcodeReader>.Create());
            // As App.RegisterInterfaces registers the assignment screen's models.
            Mvx.IoCProvider.RegisterType<IAssignmentPresentation, AssignmentPresentation>();
            Mvx.IoCProvider.RegisterType<IAssignmentTypePresentation, AssignmentTypePresentation>();
        }

        public Task DisposeAsync() => Task.CompletedTask;

        [Fact]
        public async Task ScanningAServiceBarcode_AssignsTheService_OnceWithItsVolumes()
        {
            var assignment = new ServiceAssignmentPresentation("assignment-tests");
            await assignment.InitializeAsync(ServiceAssignmentTypeEnum.MarkPickings, "scanner-tests", BarcodeReadTypeEnum.Single);

            // A 19-character barcode: type P, destination 00101 (the user's store), origin 00101,
            // counter 0000042.
            await assignment.ProcessBarcodeAsync("P001010010100000042", ServicePickTypeEnum.ParcelAndEnvelopePickType);
            // Scanning the same barcode again counts another volume of the same service instead of
            // adding a second assignment.
            await assignment.ProcessBarcodeAsync("P001010010100000042", ServicePickTypeEnum.ParcelAndEnvelopePickType);

            var assigned = Assert.Single(assignment.Assignments);
            // The key drops the first six characters, the type letter and destination, leaving 13
            // characters.
            Assert.Equal("0010100000042", assigned.Key);
            Assert.Equal(2, assigned.Value.VolumesRead);
        }

        [Fact]
        public async Task AScannedDelivery_CanBeSelfAssigned()
        {
            var assignment = new ServiceAssignmentPresentation("self-assignment-tests");
            await assignment.InitializeAsync(ServiceAssignmentTypeEnum.AutoAssignDelivery, "scanner-tests", BarcodeReadTypeEnum.Single);

            await assignment.ProcessBarcodeAsync("E001010010100000043", ServicePickTypeEnum.ParcelAndEnvelopePickType);

            // After one delivery barcode in the self-assignment mode, the presentation allows
            // submission.
            Assert.True(await assignment.CanSubmitAsync());
        }

        [Fact]
        public async Task ReopenDeliveries_TakesAStoredDeliveryOnlyOnceItIsDelivered()
        {
            var allServices = await PelviDor.Mobile.Business.Logic.Operation.AllServices.Instance;
            // Both deliveries belong to messenger 00042 and differ only in state: the first is
            // Delivered, the second ToBeDelivered.
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = "0010100000048", RecordUID = System.Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, CurrentState = ServiceStateTypeEnum.Delivered, UpToDateState = ServiceStateTypeEnum.Delivered, AssignedMessengerID = "00042" });
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = "0010100000049", RecordUID = System.Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, CurrentState = ServiceStateTypeEnum.ToBeDelivered, UpToDateState = ServiceStateTypeEnum.ToBeDelivered, AssignedMessengerID = "00042" });
            var assignment = new ServiceAssignmentPresentation("reopen-tests");
            await assignment.InitializeAsync(ServiceAssignmentTypeEnum.ReopenDeliveries, "scanner-tests", BarcodeReadTypeEnum.Single);

            await assignment.ProcessBarcodeAsync("E001010010100000048", ServicePickTypeEnum.ParcelAndEnvelopePickType);
            await assignment.ProcessBarcodeAsync("E001010010100000049", ServicePickTypeEnum.ParcelAndEnvelopePickType);

            // The delivered one is reopened; the one still to be delivered is refused as not finalized.
            Assert.Equal(new[] { "0010100000048" }, assignment.Assignments.Keys);
        }

        /// <summary>
        /// Each row pairs an assignment type with a barcode whose type letter suits it and whose
        /// counter differs from the other tests' counters.
        /// </summary>
        [Theory]
        [InlineData(ServiceAssignmentTypeEnum.ReopenDeliveries, "E001010010100000044")]
        [InlineData(ServiceAssignmentTypeEnum.ConfirmationDeliveries, "E001010010100000045")]
        [InlineData(ServiceAssignmentTypeEnum.ConfirmationPickings, "R001010010100000046")]
        public async Task AScanOnTheDriversMenuAssignmentsHasItsProcessor(ServiceAssignmentTypeEnum assignmentType, string barcode)
        {
            // The driver's main menu opens these by the assignment types' own names.
            var assignment = new ServiceAssignmentPresentation("processor-tests-" + assignmentType);
            await assignment.InitializeAsync(assignmentType, "scanner-tests", BarcodeReadTypeEnum.Single);

            // Each mode must accept its barcode, so its service number appears among the
            // assignments.
            await assignment.ProcessBarcodeAsync(barcode, ServicePickTypeEnum.ParcelAndEnvelopePickType);

            // The service number: the barcode without its type and destination franchise.
            Assert.Contains(barcode.Substring(6), assignment.Assignments.Keys);
        }
    }
}
