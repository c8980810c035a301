/*
 * Each test checks that a value one part of the business logic writes is read back under another
 * name by a second part: signer names, task states, service kinds, barcode types, parameter names
 * and service flag fields. Several tests add entities to the shared singleton lists (MessagesList,
 * AllServices, MobileOperationsList) and leave them there, so they use fresh GUIDs and random
 * service numbers and compare counts relative to a reading taken before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Assignment.Pickings;
using PelviDor.Mobile.Business.Logic.Assignment.Services;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// Rules whose values one part sets under one name and another reads under another.
    /// </summary>
    public class JoinedNamesTests : IAsyncLifetime
    {
        public Task InitializeAsync() => TestEnvironment.EnsureInitializedAsync();

        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// Returns the service kind the assignment class gives a scanned service that is not yet
        /// known, so the test follows whatever kind that class chooses.
        /// </summary>
        private static ServiceTypeEnum EmptyServiceType(ServiceAssignmentTypeEnum assignmentType) =>
            ((AssignmentTypeBase)AssignmentTypeFactory.GetAssignmetType(assignmentType)).ServiceTypeForEmptyService;

        /// <summary>
        /// Random.Next excludes its upper bound, so the suffix always has eight digits and the
        /// number 13 characters.
        /// </summary>
        private static string NewNumber() => "00101" + new Random().Next(10000000, 99999999);

        [Fact]
        public void TheSignerNamesTheServicesGiveAreTheFirstCommitsMembersWithTheirCodes()
        {
            var delivery = ServiceFactory.Instance.GetServiceLogic(ServiceTypeEnum.Delivery);
            var picking = ServiceFactory.Instance.GetServiceLogic(ServiceTypeEnum.Picking);

            // Each service logic must return exactly the string value of the matching
            // SignerNameEnum member; the photo signer name differs between delivery and picking.
            Assert.Equal(SignerNameEnum.NoSignature.GetStringVal(), delivery.GetNoSignatureSignerName());
            Assert.Equal(SignerNameEnum.MailSignature.GetStringVal(), delivery.GetMailSignerName());
            Assert.Equal(SignerNameEnum.DeliveryPhotoSignature.GetStringVal(), delivery.GetPhotoSignerName(new ServiceEntity()));
            Assert.Equal(SignerNameEnum.PickingPhotoSignature.GetStringVal(), picking.GetPhotoSignerName(new ServiceEntity()));
            // These four members are compared by GetCode, not GetStringVal, in the order listed.
            Assert.Equal(new[] { "AUTORIZADO", "BUZON", "00SELLO", "49SELLO" },
                new[] { SignerNameEnum.NotSign, SignerNameEnum.EnvelopeValidator, SignerNameEnum.DestinationAuthorized, SignerNameEnum.Customer }.Select(n => n.GetCode()));
        }

        [Fact]
        public async Task ATaskSetToAFinishingStateTheTasksOffer_IsNoLongerLate()
        {
            var messages = await MessagesList.Instance;
            // Due a day ago but already Finished, so only its state keeps it off the overdue list.
            var task = new Message { MessagePK = Guid.NewGuid().ToString(), RecordUID = Guid.NewGuid(), MessageType = MessageTypeEnum.Task, DueDate = DateTime.Now.AddDays(-1), TaskState = TaskStateEnum.Finished };
            await messages.AddNewEntityAsync(task);

            // Matched by its own MessagePK, since the shared list may hold other tests' tasks.
            Assert.DoesNotContain(await messages.GetOverdueTasksAsync(DateTime.Now), m => m.MessagePK == task.MessagePK);
        }

        [Fact]
        public void ADeliveryIsWorkedWithAnotherDelivery_AndAnUnknownServiceAssignedHasTheLogicOfItsKind()
        {
            Assert.True(ServiceFactory.Instance.GetServiceLogic(ServiceTypeEnum.Delivery).IsServiceTypeCompatible(ServiceTypeEnum.Delivery));
            // The kind given to an unknown delivery must resolve to NonDocumentedDeliveryService,
            // and the one for an unknown picking to NonDocumentedPickingService.
            Assert.IsType<NonDocumentedDeliveryService>(ServiceFactory.Instance.GetServiceLogic(EmptyServiceType(ServiceAssignmentTypeEnum.AutoAssignDelivery)));
            Assert.IsType<NonDocumentedPickingService>(ServiceFactory.Instance.GetServiceLogic(EmptyServiceType(ServiceAssignmentTypeEnum.AutoAssignPicking)));
        }

        [Fact]
        public async Task TheNotificationsNewPickingsCountTheUnreadPickings()
        {
            var allServices = await AllServices.Instance;
            // The kind the push notification counts its new pickings by.
            var before = allServices.GetUnreadServicesTypeCounter(ServiceTypeEnum.CustomerPickup, true);
            // The added service is a Picking, yet the count it must raise is the one read under
            // CustomerPickup.
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = NewNumber(), RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Picking, IsUnread = true, AssignedMessengerID = "00042" });

            // Compared with the earlier reading rather than a fixed number, since other tests'
            // services stay in the shared list.
            Assert.Equal(before + 1, allServices.GetUnreadServicesTypeCounter(ServiceTypeEnum.CustomerPickup, true));
        }

        [Fact]
        public async Task AKnownPickingMayBeConfirmed()
        {
            var number = NewNumber();
            // Added to the shared list first, so that the number is known when the confirmation
            // check runs.
            await (await AllServices.Instance).AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Picking, AssignedMessengerID = "00042" });

            Assert.True(await new AssignmentTypeConfirmationPickings().ValidateServiceTypeAsync(number));
        }

        [Fact]
        public void AVolumesCodeIsTheVolumeTheRefusedAndAffectedVolumesTake_AServicesCodeTheirService()
        {
            // The two codes differ only by three trailing characters; with them the code reads as
            // a volume, without them as a service.
            Assert.Equal(ServiceBarcodeTypeEnum.Volume, ServiceBarcodeLogic.Instance.GetBarcodeType("E001010010100000007001"));
            Assert.Equal(ServiceBarcodeTypeEnum.Service, ServiceBarcodeLogic.Instance.GetBarcodeType("E001010010100000007"));
        }

        [Fact]
        public async Task AKnownPickingMayBeAssignedAsAPicking()
        {
            var number = NewNumber();
            await (await AllServices.Instance).AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Picking, AssignedMessengerID = "00042" });

            Assert.True(await AssignmentTypeFactory.GetAssignmetType(ServiceAssignmentTypeEnum.AutoAssignPicking).ValidateServiceTypeAsync(number));
        }

        [Fact]
        public async Task RegressionStatesSendsTheAssignmentsTheScansAdd()
        {
            var number = NewNumber();
            // Keyed by the service number, with an Add operation and no barcodes.
            var assignments = new Dictionary<string, ServiceAssignment>
            {
                { number, new ServiceAssignment { ServiceNumber = number, AssingmentOperation = ServiceAssignmentOperationEnum.Add, Barcodes = new List<string>() } }
            };

            // R1 is passed as the selected operation; the check then looks among the operations
            // queued to send for a RegressionsEstats one whose parameters contain the number.
            await new AssignmentTypeRegressionStates().ProcessAssignmentsAsync(assignments, selectedAssignmentOperation: new AssignmentOperation("R1", "Ausente", 1));

            Assert.Contains(await MobileOperationsList.Instance.GetOperationsToSendAsync(), o => o.OperationType == OperationTypeEnum.RegressionsEstats && o.Parameters.Contains(number));
        }

        [Fact]
        public void ThePlanRoutesDailyLimitMessageReadsTheParameterThePlannerChecks()
        {
            // The parameter arrives with ID ROUTINGDAILYLIMITUSES, and the converter must store it
            // under the name of ParametersEnum.DAILY_LIMIT_PLAN_ROUTE.
            var kept = new ParametersTypeConverter().Parse(new ReferenceRecord { ID = "ROUTINGDAILYLIMITUSES", Text = "3", RowVersion = new List<byte>() });

            Assert.Equal(ParametersEnum.DAILY_LIMIT_PLAN_ROUTE.ToString(), kept.Name);
        }

        [Fact]
        public async Task TheSignersIdAndFiscalIdChecksReadTheBitsTheServiceSets()
        {
            // As the app's bootstrap does, resolving the manager hands it to the services' flags.
            Mvx.IoCProvider.Resolve<IServiceBitFieldsManager>();

            // These checks rely on the resolve above having run first in this test.
            // ObligatoryFields 2 must require an ID in the signature and 1 must not, and
            // SignTypesAllowed 800 must require fiscal-ID validation.
            Assert.True(await new ServiceEntity { ServiceType = ServiceTypeEnum.Delivery, ObligatoryFields = "2" }.MustFillDNIInSignature());
            Assert.False(await new ServiceEntity { ServiceType = ServiceTypeEnum.Delivery, ObligatoryFields = "1" }.MustFillDNIInSignature());
            Assert.True(await new ServiceEntity { ServiceType = ServiceTypeEnum.Delivery, SignTypesAllowed = "800" }.MustValidateFiscalIdAsync());
        }
    }
}
