// Stand-in for the company's server written for this project: the release calls of AppCenter's
// distribution API that AppCenterManager (015) makes for the About screen, at the address its
// AppCenter* parameters give. The releases are the data file's AppCenterReleases; a call without
// the parameters' API token is refused, as the service does.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PelviDor.Server
{
    public static class AppCenterEndpoints
    {
        public static void Map(WebApplication app, ServerStore store)
        {
            app.MapGet("/appcenter/v0.1/apps/{owner}/{appName}/releases", (HttpContext context, string owner, string appName) =>
            {
                lock (store.Lock)
                {
                    if (!IsAllowed(store, context))
                    {
                        return Results.Unauthorized();
                    }
                    // The list gives each release's general fields; the details add the rest.
                    var releases = Releases(store, owner, appName)
                        .Select(r => (JsonNode)new JsonObject
                        {
                            ["id"] = r["id"]?.DeepClone(),
                            ["short_version"] = r["short_version"]?.DeepClone(),
                            ["version"] = r["version"]?.DeepClone(),
                            ["uploaded_at"] = r["uploaded_at"]?.DeepClone(),
                            ["enabled"] = r["enabled"]?.DeepClone()
                        })
                        .ToArray();
                    return SyncEndpoints.Json(new JsonArray(releases));
                }
            });

            app.MapGet("/appcenter/v0.1/apps/{owner}/{appName}/releases/{id:int}", (HttpContext context, string owner, string appName, int id) =>
            {
                lock (store.Lock)
                {
                    if (!IsAllowed(store, context))
                    {
                        return Results.Unauthorized();
                    }
                    var release = Releases(store, owner, appName).FirstOrDefault(r => ServerStore.Text(r, "id") == id.ToString());
                    return release == null ? Results.NotFound() : SyncEndpoints.Json(release.DeepClone());
                }
            });
        }

        /// <summary>
        /// The releases of the owner's app, with their dates relative to the server's start day.
        /// </summary>
        private static JsonObject[] Releases(ServerStore store, string owner, string appName)
        {
            return (store.Root["AppCenterReleases"] as JsonArray ?? new JsonArray()).OfType<JsonObject>()
                .Where(r => ServerStore.Text(r, "owner_name") == owner && ServerStore.Text(r, "app_name") == appName)
                .Select(r => ServerStore.WithDates(r, store.StartDay(null)))
                .ToArray();
        }

        private static bool IsAllowed(ServerStore store, HttpContext context)
        {
            var token = store.Array("ReferenceRecords").OfType<JsonObject>()
                .FirstOrDefault(r => ServerStore.Text(r, "MessageType") == "p" && ServerStore.Text(r, "ID") == "AppCenterApiToken");
            return token != null && context.Request.Headers["X-API-Token"].ToString() == ServerStore.Text(token, "Text");
        }
    }
}
