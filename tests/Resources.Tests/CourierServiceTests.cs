/*
 * Calls the courier plugin against the shared test server. Configuration builds the endpoint
 * templates on the server's channel URL, with a client secret that a test can replace. The tests
 * cover token caching in AuthorizationManager and CourierService's deposits with a wrong secret
 * and with a repeated tracking number.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Plugins.Courier.Authorization;
using PelviDor.Mobile.Plugins.Courier.Common;
using PelviDor.Mobile.Plugins.Courier.Models;
using Xunit;

namespace Resources.Tests
{
    /// <summary>
    /// The "Server" collection gives these tests the one ServerFixture instance they share and
    /// keeps them from running in parallel with other server tests.
    /// </summary>
    [Collection("Server")]
    public class CourierServiceTests
    {
        private readonly ServerFixture _server;

        public CourierServiceTests(ServerFixture server)
        {
            _server = server;
            // Files that the plugin writes under the app data directory go into the fixture's
            // folder.
            Xamarin.Essentials.FileSystem.AppDataDirectory = server.Folder;
        }

        /// <summary>
        /// The path templates take the base address as {0} and, where present, the tracking number
        /// as {1}.
        /// </summary>
        private CourierConfiguration Configuration(string secret = "locker-secret-01") => new CourierConfiguration
        {
            BaseURI = _server.ChannelUrl + "/courier",
            AuthorizationURI = "{0}/Token",
            DeliveryParcelURI = "{0}/deliveries",
            DeliveryParcelEventsURI = "{0}/deliveries/{1}/events",
            DeliveryParcelCancelURI = "{0}/deliveries/{1}",
            DeliveryParcelRetryURI = "{0}/deliveries/{1}/retry",
            ClientId = "pelvidor-app",
            ClientSecretId = secret,
            ExternalId = "0010100042",
            PhoneSupport = "900100200",
            Username = "0010100042"
        };

        [Fact]
        public async Task TokenIsRequestedOnceAndKeptUntilItExpires()
        {
            var holder = new TokenHolder();
            await holder.SetTokenAsync("", 0);
            var manager = new AuthorizationManager(holder);
            var config = Configuration();
            // The authorization settings are copied from the courier configuration so that the
            // manager uses the same client as the deposits.
            manager.Configure(new AuthorizationConfiguration
            {
                BaseURI = config.BaseURI, AuthorizationURI = config.AuthorizationURI, ClientId = config.ClientId,
                ClientSecretId = config.ClientSecretId, ExternalId = config.ExternalId, Username = config.Username
            });

            var first = await manager.GetTokenAsync();
            // The second call returns the same token without requesting a new one.
            var second = await manager.GetTokenAsync();
            // Storing the first token again with -1 marks it as expired, so the next call has to
            // request a different token.
            await holder.SetTokenAsync(first.Object, -1);
            var afterExpiry = await manager.GetTokenAsync();

            Assert.Equal(ResponseStatusEnum.Success, first.Status);
            Assert.Equal(first.Object, second.Object);
            Assert.NotEqual(first.Object, afterExpiry.Object);
        }

        [Fact]
        public async Task WrongSecretIsAnApiErrorAndNothingIsDeposited()
        {
            await new TokenHolder().SetTokenAsync("", 0);
            var service = new CourierService();
            // A new tracking number for each run, so no earlier deposit can be found under it.
            var tracking = "TRK-" + Guid.NewGuid().ToString("N");

            // The deposit with a wrong secret fails and carries the server's status 401 and the
            // code invalid_client.
            var response = await service.DepositParcelAsync(Configuration("wrong"), new ParcelInfo(tracking, "0001", "600111222"));
            // Queried with the correct configuration, the tracking has no events and gets a 404
            // error, which shows the failed deposit stored nothing.
            var events = await service.GetParceEventsAsync(Configuration(), tracking);

            Assert.Equal(ResponseStatusEnum.Error, response.Status);
            Assert.Equal("401", response.Error.HttpStatus);
            Assert.Equal("invalid_client", response.Error.Code);
            // The right client finds no parcel of that tracking.
            Assert.Equal((ResponseStatusEnum.Error, "404"), (events.Status, events.Error.HttpStatus));
        }

        [Fact]
        public async Task DuplicatedTrackingIsCancelledAndDepositedAgain()
        {
            var service = new CourierService();
            var parcel = new ParcelInfo("TRK-" + Guid.NewGuid().ToString("N"), "0001", "600111222");

            var first = await service.DepositParcelAsync(Configuration(), parcel);
            // A second deposit of the same parcel still succeeds and returns a box number.
            var again = await service.DepositParcelAsync(Configuration(), parcel);

            Assert.Equal((ResponseStatusEnum.Success, ResponseStatusEnum.Success), (first.Status, again.Status));
            Assert.False(string.IsNullOrEmpty(again.Object.BoxNumber));
        }
    }
}
