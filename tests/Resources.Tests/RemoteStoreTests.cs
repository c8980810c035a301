/*
 * Runs RemoteStore and MobilePaymentRemoteStore against the shared test server: sign-in,
 * downloading assigned services, uploading operations and their effect on the next download, and a
 * payment order's life cycle. Request builds the DeviceDetails for the fixed user, device and
 * franchise; passing the snapshot from an earlier download asks for the changes since it. One test
 * also reads the server's own store to see what an upload saved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Mobile.Resources.Remote.Portable;
using PelviDor.Server;
using Xunit;

namespace Resources.Tests
{
    [Collection("Server")]
    public class RemoteStoreTests
    {
        private const string UserName = "0010100042";
        private const string Password = "ruta42";
        private const string Device = "PDA-00101-01";

        private readonly ServerFixture _server;
        private readonly RemoteStore _store;

        public RemoteStoreTests(ServerFixture server)
        {
            // The shared environment is initialized before any store is built.
            TestEnvironment.EnsureInitialized();
            _server = server;
            _store = new RemoteStore { ServiceUrl = server.ChannelUrl };
        }

        /// <summary>
        /// Every download uses the same user, password, device, user id and franchise; only the
        /// snapshot varies.
        /// </summary>
        private DeviceDetails Request(Guid lastSnapshot = default) => new DeviceDetails
        {
            UserName = UserName, Password = Password, DeviceID = Device, UserID = "00042", FranchiseID = "00101", LastSnapshotID = lastSnapshot
        };

        [Fact]
        public async Task SignsInAndDownloadsTheAssignedServices()
        {
            var login = await _store.ValidateUserLoginAsync(new ValidateLoginRequest { UserName = UserName, Password = Password, DeviceID = Device, ESN = Device }, 300, 2);
            var services = await _store.GetAssignedServicesAsync(Request());

            Assert.True(login.ValidCredentials);
            Assert.Equal(TerminalValidationEnum.Valid, login.TerminalValidation);
            // Every service downloaded is assigned to user 00042, the UserID sent in Request.
            Assert.Contains(services.NewServices, s => s.Number == "0010100000002");
            Assert.All(services.NewServices, s => Assert.Equal("00042", s.AssignedMessengerID));
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            var request = new ValidateLoginRequest { UserName = UserName, Password = "wrong", DeviceID = Device, ESN = Device };

            // Wrong credentials raise UnauthorizedException rather than returning a result with
            // ValidCredentials false.
            await Assert.ThrowsAsync<UnauthorizedException>(() => _store.ValidateUserLoginAsync(request, 300, 2));
        }

        [Fact]
        public async Task DeliveryUploadedLeavesTheListOnTheNextDownload()
        {
            var first = await _store.GetAssignedServicesAsync(Request());
            // The parameters are serialized to JSON naming the service to finalize and the volumes
            // processed.
            var operation = new MobileOperation
            {
                ID = Guid.NewGuid(),
                OperationType = OperationTypeEnum.WSFinalizarServicio,
                OperationTime = DateTime.Now,
                Parameters = JsonConvert.SerializeObject(new { serviceNumber = "0010100000001", volumesProcessed = 2 })
            };

            var upload = await _store.SendMobileUploadsAsync(new MobileUploadRequest
            {
                UserName = UserName, Password = Password, DeviceID = Device, Operations = new System.Collections.Generic.List<MobileOperation> { operation }
            });
            // Downloading from the first download's snapshot returns only what changed since then.
            var next = await _store.GetAssignedServicesAsync(Request(first.NewSnapshotUID));

            // The upload response lists the operation's id as processed.
            Assert.Equal(new[] { operation.ID }, upload.ProcessedOperationsList);
            var delivered = first.NewServices.Single(s => s.Number == "0010100000001");
            // The finalized service comes back as deleted, identified by the RecordUID it had in
            // the first download.
            Assert.Equal(new[] { delivered.RecordUID }, next.DeletedServices);
        }

        [Fact]
        public async Task ATaskMadeOnTheDeviceTakesItsStateChangeAndIsNotSentBackToIt()
        {
            var taskId = Guid.NewGuid().ToString();
            // Builds an operation with a fresh id, the current time and the given parameters
            // serialized to JSON.
            MobileOperation Operation(OperationTypeEnum type, object parameters) => new MobileOperation
            {
                ID = Guid.NewGuid(), OperationType = type, OperationTime = DateTime.Now, Parameters = JsonConvert.SerializeObject(parameters)
            };

            // Both operations go in one upload: the first adds the task, the second finalizes it
            // with state 9 and notes.
            await _store.SendMobileUploadsAsync(new MobileUploadRequest
            {
                UserName = UserName, Password = Password, DeviceID = Device, Operations = new System.Collections.Generic.List<MobileOperation>
                {
                    Operation(OperationTypeEnum.TaskMessageAdded, new { taskId, subject = "Llamar al cliente", recipient = UserName, state = 2 }),
                    Operation(OperationTypeEnum.TaskMessageFinalized, new { taskId, state = 9, notes = "Llamado a las 10" })
                }
            });
            var messages = await _store.GetUserMessagesAsync(new UserMessagesRequest { UserName = UserName, Password = Password, DeviceID = Device, UserID = "00042", FranchiseID = "00101" });

            // The task made on this device is not among the new messages downloaded by the same
            // user.
            Assert.DoesNotContain(messages.NewMessages, m => m.Text.StartsWith("Llamar al cliente"));
            // The server keeps a single message whose text joins the subject, the final state and
            // the notes with '|' separators.
            Assert.Contains(_server.Store.Array("UserMessages"), m => ServerStore.Text(m.AsObject(), "Text") == "Llamar al cliente|||9|Llamado a las 10");
        }

        [Fact]
        public async Task PaymentOrderStaysUnpaidUntilPaidAndIsCancelled()
        {
            // The payment store takes the channel URL with a trailing slash.
            var payments = new MobilePaymentRemoteStore { ServiceUrl = _server.ChannelUrl + "/" };

            var order = await payments.SetPaymentOrderAsync(new Order("MYMOID", "600111222", "0010100000001", "PAGO", "1250"), UserName, Password, Device);
            var unpaid = await payments.CheckPaymentOrderAsync(order.OrderId, UserName, Password, Device);
            // The fixture marks the order as paid on the server directly, between the two checks.
            PaymentEndpoints.MarkPaid(_server.Store, order.OrderId);
            var paid = await payments.CheckPaymentOrderAsync(order.OrderId, UserName, Password, Device);
            await payments.CancelPaymentOrderAsync(order.OrderId, UserName, Password, Device);
            var cancelled = await payments.CheckPaymentOrderAsync(order.OrderId, UserName, Password, Device);

            // Creating the order reports "true", and the first check reports "false" with
            // ORDER_NOT_PAID.
            Assert.Equal(("true", "false", "ORDER_NOT_PAID"), (order.ResultCode, unpaid.ResultCode, unpaid.ResultDetail));
            Assert.Equal("true", paid.ResultCode);
            // After cancelling, the check fails with ORDER_CANCELLED, even though the order had
            // been paid.
            Assert.Equal(("false", "ORDER_CANCELLED"), (cancelled.ResultCode, cancelled.ResultDetail));
        }
    }
}
