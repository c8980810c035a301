using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelviDor.Server;
using Xunit;

namespace Resources.Tests
{
    /// <summary>
    /// Starts the server replacement on 127.0.0.1 with a free port and a state file of its own, and
    /// points HttpClient's proxy setting at it, as the run does: the app's own server address then
    /// reaches this machine.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        private WebApplication _app;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "resources-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A server channel address as the app builds it (no such host is called: the proxy
        /// setting sends it here).
        /// </summary>
        public string ChannelUrl => "http://sync.courier.example/ALVIVOService/SyncService.svc";

        public ServerStore Store => _app.Services.GetRequiredService<ServerStore>();

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(Folder);
            _app = ServerProgram.Build(new[] { "--Port", "0", "--StateFile", Path.Combine(Folder, "state.json") });
            await _app.StartAsync();
            HttpClient.DefaultProxy = new WebProxy(_app.Urls.First());
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Server")]
    public sealed class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
