/*
 * Runs the synchronization and the app's local lists against the test environment's remote and
 * local stores. It covers downloading services and messages, refusing a wrong password, parsing
 * and reading tasks and messages, and the rules for updating, re-downloading and re-assigning
 * services. All tests share one store and run one at a time. So tests that add services give them
 * a fresh random number, and some tests remove the messages they add. Before each test, the setup
 * awaits the synchronization instance, ahead of any list or sync logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Mobile.Resources.Remote;
using Xunit;

namespace Business.Tests
{
    public class SyncTests : IAsyncLifetime
    {
        public async Task InitializeAsync()
        {
            await TestEnvironment.EnsureInitializedAsync();
            // Loading the synchronization registers the downloaded entities' sync descriptions,
            // as it does before any round on the phone.
            await Synchronization.Instance;
        }

        public Task DisposeAsync() => Task.CompletedTask;

        [Fact]
        public async Task DownloadedServicesAreStoredListedAndNotDownloadedAgain()
        {
            // Both switches are set to "0" before the state and the logic are built, so this round
            // runs with them off.
            TestEnvironment.Configuration[ConfigurationTypeEnum.DeliveryEnabled] = "0";
            TestEnvironment.Configuration[ConfigurationTypeEnum.RouteByPhone] = "0";
            // The first round leaves a SnapshotID in this state. With it, the second round of the
            // same request transfers 0 items instead of 11.
            var state = (await SyncStateList.Instance)[SyncTypeEnum.Services];
            var services = new SyncLogicServices(state, Mvx.IoCProvider.Resolve<IRemoteStore>());

            var first = await services.SynchronizeAsync(SyncRequests.Instance.GetRequest<DeviceDetails>("0010100042", "ruta42"));
            var second = await services.SynchronizeAsync(SyncRequests.Instance.GetRequest<DeviceDetails>("0010100042", "ruta42"));

            // One service is read straight from the store and another through the list, so both
            // the stored copy and the listed one are checked. The stored one must be
            // ToBeDelivered.
            var stored = await Mvx.IoCProvider.Resolve<Store>().Services.SelectAsync("0010100000001");
            var listed = await (await AllServices.Instance).GetServiceAsync("0010100000002");
            Assert.Equal((SyncResultEnum.Success, 11), (first.Result, first.TransferedItems));
            Assert.Equal((SyncResultEnum.Success, 0), (second.Result, second.TransferedItems));
            Assert.NotEqual(Guid.Empty, state.SnapshotID);
            Assert.Equal(ServiceStateTypeEnum.ToBeDelivered, stored.CurrentState);
            Assert.NotNull(listed);
        }

        [Fact]
        public async Task DownloadedMessagesAreListedForTheCourier()
        {
            var state = (await SyncStateList.Instance)[SyncTypeEnum.Messages];
            var messages = new SyncLogicMessages(state, Mvx.IoCProvider.Resolve<IRemoteStore>());

            // The three texts are compared after sorting, so their download order does not matter,
            // and all three must count as unread.
            var result = await messages.SynchronizeAsync(SyncRequests.Instance.GetRequest<UserMessagesRequest>("0010100042", "ruta42"));

            var listed = await (await MessagesList.Instance).GetMessagesAsync(MessageTypeEnum.InternalMessage);
            Assert.Equal(SyncResultEnum.Success, result.Result);
            Assert.Equal(new[] { "Cierre de la base a las 21:00", "La entrega de Bodega Chamberi pide confirmacion previa", "Recoger material en la base antes de las 9:00" }, listed.Select(m => m.MessageText).OrderBy(t => t));
            Assert.Equal(3, await (await MessagesList.Instance).GetUnreadCountAsync(MessageTypeEnum.InternalMessage));
        }

        [Fact]
        public async Task AWrongPasswordLeavesTheStoreAsItWasAndReportsAConnectionError()
        {
            var state = (await SyncStateList.Instance)[SyncTypeEnum.Messages];
            // Taken before the round, to show that a refused password leaves the snapshot
            // unchanged.
            var snapshot = state.SnapshotID;
            var messages = new SyncLogicMessages(state, Mvx.IoCProvider.Resolve<IRemoteStore>());

            var result = await messages.SynchronizeAsync(SyncRequests.Instance.GetRequest<UserMessagesRequest>("0010100042", "wrong"));

            Assert.True(result.Result.HasError());
            Assert.Equal(snapshot, state.SnapshotID);
        }

        [Fact]
        public async Task ADownloadedTaskHasItsSubjectAndDueDateAndIsReadOnTheDevice()
        {
            var task = new UserMessageTypeConverter().Parse(new UserMessage { MessageType = "2", ID = "77", RecordUID = Guid.NewGuid(), RowVersion = new() { 1 }, Text = "Revisar furgoneta|Comprobar las ruedas|2026-12-20T18:00:00" });
            var list = await MessagesList.Instance;
            await list.AddNewEntityAsync(task);

            await MessageFactory.Instance.GetMessage(MessageTypeEnum.Task).ProcessActionAsync(MessageActionsEnum.Read, task);

            // The message is looked up by its ID followed by its type: "77" and "2" give "772".
            // The same pattern gives "792" and "781" below.
            var stored = await list.GetMessageAsync("772");
            Assert.Equal(("Revisar furgoneta", "Comprobar las ruedas", new DateTime(2026, 12, 20, 18, 0, 0)), (stored.Subject, stored.MessageText, stored.DueDate.Value));
            Assert.Equal((TaskStateEnum.Read, MessageStateEnum.Read), (stored.TaskState, stored.State));
        }

        [Fact]
        public async Task AFinishedTaskDownloadedAgainIsNotCountedAmongTheNewTasks()
        {
            var list = await MessagesList.Instance;
            var before = await list.GetUnreadTasksCountAsync(MessageTypeEnum.Task);
            // A fourth part, Completed, marks the task finished. Adding it must leave the unread
            // task count as it was before.
            await list.AddNewEntityAsync(new UserMessageTypeConverter().Parse(new UserMessage { MessageType = "2", ID = "79", RecordUID = Guid.NewGuid(), RowVersion = new() { 1 }, Text = "Revisar furgoneta|Comprobar las ruedas|2026-12-20T18:00:00|Completed" }));

            var after = await list.GetUnreadTasksCountAsync(MessageTypeEnum.Task);
            // The task is removed before the assert, so the shared store loses it even when the
            // counts differ.
            await list.RemoveEntityAsync("792");
            Assert.Equal(before, after);
        }

        [Fact]
        public async Task AMessageMarkedReadIsInTheStateTheReadPageLists()
        {
            var message = new UserMessageTypeConverter().Parse(new UserMessage { MessageType = "1", ID = "78", RecordUID = Guid.NewGuid(), RowVersion = new() { 1 }, Text = "Llego tarde a la base" });
            var list = await MessagesList.Instance;
            await list.AddNewEntityAsync(message);

            await MessageFactory.Instance.GetMessage(MessageTypeEnum.InternalMessage).ProcessActionAsync(MessageActionsEnum.MARK_READ, message);

            // The state is read before RemoveEntityAsync, while the message can still be looked
            // up. MARK_READ must leave it RECIBIDO.
            var state = (await list.GetMessageAsync("781")).State;
            await list.RemoveEntityAsync("781");
            Assert.Equal(MessageStateEnum.RECIBIDO, state);
        }

        [Fact]
        public async Task AnUpdateOfANonDocumentedServiceStoresTheVolumesItKeeps()
        {
            // "00101" plus Next(10000, 99999) gives numbers from 0010110000 to 0010199998. This
            // keeps the service apart from what other tests put in the shared store.
            var number = "00101" + new Random().Next(10000, 99999);
            var allServices = await AllServices.Instance;
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.NonDocumentedDelivery, NumberOfVolumes = 2, AssignedMessengerID = "00042" });

            // The update comes from the app with 5 volumes and a new RecordUID. Yet both the
            // listed copy and the stored one must still show 2.
            await allServices.UpdateEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.NonDocumentedDelivery, NumberOfVolumes = 5, AssignedMessengerID = "00042", LastChangeSource = LastChangeSourceEnum.App });

            var stored = await Mvx.IoCProvider.Resolve<Store>().Services.SelectAsync(number);
            Assert.Equal((2, 2), ((await allServices.GetServiceAsync(number)).NumberOfVolumes, stored.NumberOfVolumes));
        }

        [Fact]
        public async Task ADownloadedServiceWhoseUpdateIsRefusedIsReportedAsExcluded()
        {
            var number = "00101" + new Random().Next(10000, 99999);
            var allServices = await AllServices.Instance;
            // The listed copy is reopened and non-documented. The download below changes its type
            // and its courier, and its RecordUID must come back as the only excluded entity.
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.NonDocumentedDelivery, FinalState = AssignmentTypeBase.ReopenedState, AssignedMessengerID = "00042" });
            var downloaded = new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, AssignedMessengerID = "00077" };

            var response = await allServices.AddListOfEntitiesAsync(new List<ServiceEntity> { downloaded });

            Assert.Equal(new[] { downloaded.RecordUID }, response.ExcludedEntities);
        }

        [Fact]
        public async Task AnAssignmentOfAListedServiceQueuesNoReceivedOperation()
        {
            var number = "00101" + new Random().Next(10000, 99999);
            var allServices = await AllServices.Instance;
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, AssignedMessengerID = "00042" });

            // The same number arrives again through an assignment. Since the service is already
            // listed, no operation to send may carry its number as Detail.
            await allServices.AddListOfEntitiesFromAssignationAsync(new List<ServiceEntity> { new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, AssignedMessengerID = "00042" } });

            Assert.DoesNotContain(await MobileOperationsList.Instance.GetOperationsToSendAsync(), o => o.Detail == number);
        }
    }
}
