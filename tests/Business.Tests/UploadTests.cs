/*
 * Tests that queue outgoing operations: marking a service read or entering its geofence must add
 * an operation to the send list, with the expected type, texts and parameters. Each test builds a
 * service with a fresh number in the shared store before acting on it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json.Linq;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using PelviDor.Mobile.Resources.Local;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Xunit;

namespace Business.Tests
{
    public class UploadTests : IAsyncLifetime
    {
        /// <summary>
        /// xUnit makes a new instance for each test and runs this first, so every test awaits the
        /// shared environment's start-up before touching the store.
        /// </summary>
        public Task InitializeAsync() => TestEnvironment.EnsureInitializedAsync();

        public Task DisposeAsync() => Task.CompletedTask;

        [Fact]
        public async Task ReadingAServiceQueuesItsReadOperationUntilTheServerConfirmsIt()
        {
            // Random.Next(10000, 99999) gives 10000 to 99998, so a number such as "0010112345" has
            // ten characters and runs sharing the store are unlikely to reuse one.
            var number = "00101" + new Random().Next(10000, 99999);
            var allServices = await AllServices.Instance;
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, IsUnread = true, AssignedMessengerID = "00042" });

            await allServices.MarkAsReadAsync(new[] { number });
            // Single also checks that exactly one queued operation carries this service number.
            var queued = (await MobileOperationsList.Instance.GetOperationsToSendAsync()).Single(o => o.Detail == number);
            // Confirming by the queued ID is what the Idle assertion below checks; without it the
            // operation stays in its unsent state.
            await MobileOperationsList.Instance.ConfirmUploadAsync(new[] { queued.ID }.ToList());
            var confirmed = await MobileOperationsList.Instance.GetOperationAsync(queued.ID);

            var parameters = JObject.Parse(queued.Parameters);
            Assert.Equal((OperationTypeEnum.DeliveryServiceRead, "00042", "40.4168;-3.7038"), (queued.OperationType, queued.Information, queued.GpsInformation));
            // The franchise is expected to equal the "00101" prefix the number was built with, and
            // the user is expected to equal the assigned messenger.
            Assert.Equal((number, "TI", true, "00042", "00101"), ((string)parameters["serviceNumber"], (string)parameters["readType"], (bool)parameters["isDelivery"], (string)parameters["user"], (string)parameters["franchise"]));
            // Reading also clears the service's unread flag in the store, not only the queue.
            Assert.False((await allServices.GetServiceAsync(number)).IsUnread);
            Assert.Equal(OperationStateEnum.Idle, confirmed.State);
        }

        [Fact]
        public async Task EnteringADeliverysGeofenceQueuesItsArrival()
        {
            var number = "00101" + new Random().Next(10000, 99999);
            var allServices = await AllServices.Instance;
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Delivery, AssignedMessengerID = "00042" });

            await allServices.OnGeofenceEnteredAsync(new GeofenceTransition { Geofence = new GeofenceDefinition { Id = number, Latitude = 40.4, Longitude = -3.7 } });

            Assert.Contains(await MobileOperationsList.Instance.GetOperationsToSendAsync(), o => o.Detail == number && o.OperationType == OperationTypeEnum.NearbyMobileDelivery);
            // The service keeps a flag saying its geofence operation was created.
            Assert.True((await allServices.GetServiceAsync(number)).HasCreatedGeofenceMO);
        }

        [Fact]
        public async Task AnArrivalQueuedOnEnteringAGeofenceReportsNoError()
        {
            var number = "00101" + new Random().Next(10000, 99999);
            var allServices = await AllServices.Instance;
            await allServices.AddNewEntityAsync(new ServiceEntity { Number = number, RecordUID = Guid.NewGuid(), ServiceType = ServiceTypeEnum.Picking, AssignedMessengerID = "00042" });
            // The geocoding log on, with the crash reports its errors go to.
            var reported = new StringWriter();
            // Trace output goes into the StringWriter, so the assertion at the end can search what
            // was logged during the geofence call.
            var listener = new TextWriterTraceListener(reported);
            Trace.Listeners.Add(listener);
            AppCenter.Start("tests", typeof(Crashes));
            LoggingManager.Instance.SetLogTypes("g");
            try
            {
                await allServices.OnGeofenceEnteredAsync(new GeofenceTransition { Geofence = new GeofenceDefinition { Id = number, Latitude = 40.4, Longitude = -3.7 } });
            }
            finally
            {
                // The finally block switches the log types off and detaches the listener even when
                // the call throws, so later tests in the same process write nothing into this
                // writer.
                LoggingManager.Instance.SetLogTypes("");
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains(await MobileOperationsList.Instance.GetOperationsToSendAsync(), o => o.Detail == number && o.OperationType == OperationTypeEnum.NearbyMobilePicking);
            // A picking's arrival must be queued without the geofence error message ever being
            // logged.
            Assert.DoesNotContain("Error generating MO for geofence", reported.ToString());
        }
    }
}
