using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using PelviDor.Server;
using Xunit;

namespace Resources.Tests
{
    /// <summary>
    /// Starts the server replacement on 127.0.0.1 with a free port and a state file of its own.
    /// </summary>
    public sealed class ServerFixture : IAsyncLifetime
    {
        private WebApplication _app;

        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "resources-tests-" + Guid.NewGuid().ToString("N"));

        public string Url { get; private set; }

        public async Task InitializeAsync()
        {
            Directory.CreateDirectory(Folder);
            _app = ServerProgram.Build(new[] { "--Port", "0", "--StateFile", Path.Combine(Folder, "state.json") });
            await _app.StartAsync();
            Url = _app.Urls.First();
        }

        public async Task DisposeAsync()
        {
            await _app.StopAsync();
            await _app.DisposeAsync();
            Directory.Delete(Folder, true);
        }
    }
}
