/*
 * Uploads batches of mobile operations through a RemoteStore to the server run by the collection's
 * ServerFixture. It then reads what the server kept, either from its JSON arrays through
 * ServerStore helpers or back through the remote store. Operation builds a MobileOperation with a
 * fresh ID and the current time, and serializes its parameters to JSON. UploadAsync wraps the
 * operations in a MobileUploadRequest along with credentials and a device id. Schedule finds the
 * one type "12" user message whose text starts with a route and a pipe.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Resources.Remote.Portable;
using PelviDor.Server;
using Xunit;

namespace Resources.Tests
{
    /// <summary>
    /// What the server keeps of the operations the app uploads, read as the app means them.
    /// </summary>
    [Collection("Server")]
    public class ServerEffectsTests
    {
        /// <summary>
        /// Shared by every test in the "Server" collection, so its stored arrays keep what earlier
        /// tests uploaded.
        /// </summary>
        private readonly ServerFixture _server;
        private readonly RemoteStore _store;

        /// <summary>
        /// xUnit builds a new instance for each test and passes in the same fixture each time.
        /// </summary>
        public ServerEffectsTests(ServerFixture server)
        {
            TestEnvironment.EnsureInitialized();
            _server = server;
            _store = new RemoteStore { ServiceUrl = server.ChannelUrl };
        }

        /// <summary>
        /// The anonymous parameter objects are serialized with their property names as written, so
        /// those names are the JSON keys the server reads.
        /// </summary>
        private static MobileOperation Operation(OperationTypeEnum type, object parameters, string information = null, string detail = null) => new MobileOperation
        {
            ID = Guid.NewGuid(), OperationType = type, OperationTime = DateTime.Now, Parameters = JsonConvert.SerializeObject(parameters), Information = information, Detail = detail
        };

        private Task UploadAsync(string userName, string password, string device, params MobileOperation[] operations) =>
            _store.SendMobileUploadsAsync(new MobileUploadRequest { UserName = userName, Password = password, DeviceID = device, Operations = operations.ToList() });

        /// <summary>
        /// Single fails when no schedule matches the route or when several do, so the route plus
        /// pipe must match exactly one message.
        /// </summary>
        private JsonObject Schedule(string route) => _server.Store.Array("UserMessages").OfType<JsonObject>()
            .Single(m => ServerStore.Text(m, "MessageType") == "12" && ServerStore.Text(m, "Text").StartsWith(route + "|"));

        [Fact]
        public async Task AnExtraRouteOfTwoStopsIsOneScheduleUnderTheAppsIdWithItsLeadingD()
        {
            var recordUid = Guid.NewGuid().ToString();

            // Both operations carry the same route id but different record ids and platform codes.
            // The assertion below expects one schedule, holding the first record id.
            await UploadAsync("0010100045", "ruta45", "PDA-00101-01",
                Operation(OperationTypeEnum.AddExtraRoute, new { extraRouteId = "01F202", extraRouteRecordUid = recordUid, extraRoutePlatformCode = "00101", extraRouteServiceTypeId = 3, extraRouteVehicleTypeId = 3 }),
                Operation(OperationTypeEnum.AddExtraRoute, new { extraRouteId = "01F202", extraRouteRecordUid = Guid.NewGuid().ToString(), extraRoutePlatformCode = "PLT-GET", extraRouteServiceTypeId = 3, extraRouteVehicleTypeId = 3 }));

            // The route is looked up with a "D" in front of the uploaded id, which the test name
            // calls the leading D.
            Assert.Equal(recordUid, ServerStore.Text(Schedule("D01F202"), "RecordUID"));
        }

        [Fact]
        public async Task AFranchiseVehicleKeepsTheFranchiseServiceTypeUnderTheAppsId()
        {
            var recordUid = Guid.NewGuid().ToString();

            await UploadAsync("0010100045", "ruta45", "PDA-00101-01",
                Operation(OperationTypeEnum.P89_ADD_VEHICLE_PLAT, new { routeId = "00101.77", routeName = "00101-COS", vehicleType = 1, licensePlate = "7777XYZ", recordUid }));

            var schedule = Schedule("00101.77");
            // The schedule's text is split on pipes, and its third field is compared along with
            // the record id.
            Assert.Equal(("6", recordUid), (ServerStore.Text(schedule, "Text").Split('|')[2], ServerStore.Text(schedule, "RecordUID")));
        }

        [Fact]
        public async Task AFinishedServiceTheDeviceDropsKeepsItsDriver()
        {
            // The finish is uploaded before the unassignment, in one batch. The unassignment
            // carries "00042" as its information.
            await UploadAsync("0010100042", "ruta42", "PDA-00101-01",
                Operation(OperationTypeEnum.WSFinalizarServicio, new { serviceNumber = "0010100000005" }),
                Operation(OperationTypeEnum.MobileOperationServiceUnassigned, new { serviceNumber = "0010100000005", messenger = "00042", serviceType = "E" }, "00042"));

            var service = _server.Store.Array("Services").OfType<JsonObject>().Single(s => ServerStore.Text(s, "Number") == "0010100000005");
            // Expects the finished state to stay and the assigned driver to stay "00042", even
            // after the unassignment.
            Assert.Equal(("FIN", "00042"), (ServerStore.Text(service, "CurrentState"), ServerStore.Text(service, "AssignedMessengerID")));
        }

        [Fact]
        public async Task AMessageSentForEveryoneIsDeletedByItsSender()
        {
            var id = Guid.NewGuid().ToString();
            // The same user and device create the message and then delete it. The deletion points
            // at the message through the same messageId.
            await UploadAsync("0010100042", "ruta42", "PDA-00101-01",
                Operation(OperationTypeEnum.NewInternalMessage, new { messageId = id }, "", "Para todos"),
                Operation(OperationTypeEnum.MessageDeleted, new { messageId = id, readDate = "", deleteDate = DateTime.Now.ToString() }));

            // The server's AppID holds the id the app gave the message.
            var message = _server.Store.Array("UserMessages").OfType<JsonObject>().Single(m => ServerStore.Text(m, "AppID") == id);
            // ServerStore.Text returns the stored flag as text, so it is compared with "true".
            Assert.Equal("true", ServerStore.Text(message, "Deleted"));
        }

        [Fact]
        public async Task AMessageToMyFranchiseReachesTheFranchisesOtherDrivers()
        {
            await UploadAsync("0010100042", "ruta42", "PDA-00101-01",
                Operation(OperationTypeEnum.NewInternalMessage, new { messageId = Guid.NewGuid().ToString() }, "00000", "Furgoneta libre en el muelle 2"));

            // Reads as another user and device with franchise "00101", which is how the test
            // checks that the message reaches a different driver.
            var messages = await _store.GetUserMessagesAsync(new UserMessagesRequest { UserName = "0010100043", Password = "ruta43", DeviceID = "PDA-00101-02", UserID = "00043", FranchiseID = "00101" });

            Assert.Contains(messages.NewMessages, m => m.Text == "Furgoneta libre en el muelle 2");
        }
    }
}
