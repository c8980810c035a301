// Stand-in for the company's server written for this project: a small ASP.NET server on 127.0.0.1
// that answers the calls of RemoteStore, MobilePaymentRemoteStore (027), CourierService (021) and
// AppCenterManager (015)
// from its own data file (server-data.json) and keeps what the app uploads (StateFile).
// Settings (command line "--Port 5080", environment or appsettings.json): Port (0 picks a free one),
// PathBase (the path of the app's server address, also answered without it), DataFile, StateFile.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace PelviDor.Server
{
    public static class ServerProgram
    {
        public static void Main(string[] args)
        {
            var app = Build(args);
            app.Run();
        }

        /// <summary>
        /// Builds the server bound to 127.0.0.1 with the port the settings give.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            var port = builder.Configuration.GetValue("Port", 5080);
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");

            var dataFile = builder.Configuration["DataFile"] ?? Path.Combine(AppContext.BaseDirectory, "server-data.json");
            var stateFile = builder.Configuration["StateFile"] ?? Path.Combine(AppContext.BaseDirectory, "server-state.json");
            var store = new ServerStore(dataFile, stateFile);

            builder.Services.AddSingleton(store);
            var app = builder.Build();
            var pathBase = builder.Configuration["PathBase"];
            if (!string.IsNullOrEmpty(pathBase))
            {
                app.UsePathBase(pathBase);
            }
            app.UseRouting();
            app.Use(async (context, next) =>
            {
                // Every call of the app's web service goes under a three-digit API version and
                // carries the Basic credentials that RemoteStoreBase builds.
                if (ServerAuthentication.IsVersionedPath(context.Request.Path)
                    && !ServerAuthentication.Authenticate(context, store))
                {
                    return;
                }
                await next();
            });

            SyncEndpoints.Map(app, store);
            PaymentEndpoints.Map(app, store);
            CourierEndpoints.Map(app, store);
            AppCenterEndpoints.Map(app, store);
            return app;
        }
    }
}
