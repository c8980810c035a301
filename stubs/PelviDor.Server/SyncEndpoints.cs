// Stand-in for the company's server written for this project: the sync calls of RemoteStore (027),
// each answered from the server's data and the caller's credentials and request.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PelviDor.Server
{
    public static class SyncEndpoints
    {
        private static readonly string[] _finalStates = { "FIN", "FIR", "D" };

        public static void Map(WebApplication app, ServerStore store)
        {
            app.MapPost("/104/ValidateLogin/{version:int}/{platform:int}", async (HttpContext context, int version, int platform) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var caller = context.GetCaller();
                lock (store.Lock)
                {
                    var deviceId = ServerStore.Text(request, "ESN") ?? ServerStore.Text(request, "DeviceID");
                    return Json(new JsonObject
                    {
                        ["ValidCredentials"] = ServerStore.Text(request, "UserName") == caller.UserName
                                               && ServerStore.Text(request, "Password") == caller.Password,
                        ["TerminalValidation"] = store.TerminalValidation(caller, deviceId, version)
                    });
                }
            });

            app.MapPost("/101/AssignedServices", async (HttpContext context) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var caller = context.GetCaller();
                var withUnassigned = request["GetUnassignedServices"]?.GetValue<bool>() == true;
                lock (store.Lock)
                {
                    KeepGps(store, caller, request);
                    // The caller sees the services of its franchise assigned to it, and the
                    // franchise's unassigned ones when it asks for them; a finished or cancelled
                    // service is no longer sent, so the next download deletes it.
                    var visible = store.Array("Services").OfType<JsonObject>()
                        .Where(s => ServerStore.Text(s, "AssignedFranchiseID") == caller.FranchiseID
                                    && !_finalStates.Contains(ServerStore.Text(s, "CurrentState"))
                                    && (ServerStore.Text(s, "AssignedMessengerID") == caller.UserID
                                        || (withUnassigned && string.IsNullOrEmpty(ServerStore.Text(s, "AssignedMessengerID")))))
                        .Select(s => (ServiceUid(s), ServerStore.WithDates(s, store.StartDay(caller.FranchiseID))));
                    var download = store.Diff(ServerStore.Text(request, "LastSnapshotID"), visible);
                    store.Save();
                    return Json(download.ToResponse("NewServices", "UpdatedServices", "DeletedServices"));
                }
            });

            app.MapPost("/118/ReferenceData/{platform:int}", async (HttpContext context, int platform) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var caller = context.GetCaller();
                var serverUrl = $"{context.Request.Scheme}://{context.Request.Host}{context.Request.PathBase}";
                lock (store.Lock)
                {
                    KeepGps(store, caller, request);
                    // A record given again under the same key replaces the earlier one.
                    var visible = store.Array("ReferenceRecords").OfType<JsonObject>()
                        .Where(r => IsFor(r, "FranchiseID", caller.FranchiseID) && IsFor(r, "Platform", platform.ToString()))
                        .Select(r => (ServerStore.RecordUid(r, $"reference/{ServerStore.Text(r, "MessageType")}/{ServerStore.Text(r, "ID")}/{ServerStore.Text(r, "FranchiseID")}"),
                                      ServerStore.WithDates(ReferenceRecord(r, serverUrl), store.StartDay(caller.FranchiseID))))
                        .GroupBy(r => r.Item1)
                        .Select(g => g.Last())
                        .Concat(store.Array("Users").OfType<JsonObject>()
                            .Where(u => ServerStore.Text(u, "FranchiseID") == caller.FranchiseID)
                            .Select(u => CredentialsRecord(ServerStore.WithDates(u, store.StartDay(caller.FranchiseID)))));
                    var download = store.Diff(ServerStore.Text(request, "LastSnapshotID"), visible);
                    var response = download.ToResponse("NewMessages", "UpdatedMessages", "DeletedMessages");
                    response["TerminalValidation"] = store.TerminalValidation(caller, caller.DeviceID, null);
                    store.Save();
                    return Json(response);
                }
            });

            app.MapPost("/103/UserMessages", async (HttpContext context) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var caller = context.GetCaller();
                lock (store.Lock)
                {
                    KeepGps(store, caller, request);
                    // A message the driver deleted is no longer sent, nor one its device made; one
                    // without a franchise is for every franchise; the day's statistics follow.
                    var visible = store.Array("UserMessages").OfType<JsonObject>()
                        .Where(m => IsFor(m, "FranchiseID", caller.FranchiseID) && IsFor(m, "UserID", caller.UserID) && ServerStore.Text(m, "Deleted") != "true"
                                    && !(ServerStore.Text(m, "AppID") != null && ServerStore.Text(m, "SentBy") == caller.UserID))
                        .Select(m => (MessageUid(m), ServerStore.WithDates(m, store.StartDay(caller.FranchiseID))))
                        .Concat(DailyStatistics.For(store, caller));
                    var download = store.Diff(ServerStore.Text(request, "LastSnapshotID"), visible);
                    store.Save();
                    return Json(download.ToResponse("NewMessages", "UpdatedMessages", "DeletedMessages"));
                }
            });

            app.MapPost("/101/ServiceInfo", async (HttpContext context) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var number = ServerStore.Text(request, "ServiceNumber");
                lock (store.Lock)
                {
                    // An unknown number answers a service with an empty Number.
                    var service = store.Array("Services").OfType<JsonObject>().FirstOrDefault(s => ServerStore.Text(s, "Number") == number);
                    var answer = new JsonObject { ["Number"] = "" };
                    if (service != null)
                    {
                        var uid = ServiceUid(service);
                        answer = ServerStore.WithDates(service, store.StartDay(ServerStore.Text(service, "AssignedFranchiseID"))).DeepClone().AsObject();
                        answer["RecordUID"] = uid;
                        answer["RowVersion"] = ServerStore.RowVersion(store.VersionOf(uid));
                    }
                    return Json(new JsonObject { ["Service"] = answer });
                }
            });

            app.MapPost("/101/FranchiseDate/{franchiseId}", (string franchiseId) =>
            {
                lock (store.Lock)
                {
                    var franchise = store.FindFranchise(franchiseId);
                    if (franchise == null)
                    {
                        return Results.NotFound();
                    }
                    var zone = TimeZoneInfo.FindSystemTimeZoneById(ServerStore.Text(franchise, "TimeZone") ?? "UTC");
                    var now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
                    return Json(JsonValue.Create(now.ToString("yyyy-MM-ddTHH:mm:ss")));
                }
            });

            app.MapPost("/102/MobileUploads", async (HttpContext context) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var caller = context.GetCaller();
                lock (store.Lock)
                {
                    var processed = new JsonArray();
                    foreach (var operation in (request["Operations"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        var id = ServerStore.Text(operation, "ID");
                        if (!Guid.TryParse(id, out _))
                        {
                            continue;
                        }
                        var operations = store.Array("Operations");
                        // An operation sent twice is confirmed again and applied once.
                        if (!operations.OfType<JsonObject>().Any(o => ServerStore.Text(o, "ID") == id))
                        {
                            var kept = operation.DeepClone().AsObject();
                            kept["UserName"] = caller.UserName;
                            operations.Add(kept);
                            Console.WriteLine(OperationEffects.Apply(store, caller, operation));
                        }
                        processed.Add(id);
                    }
                    store.Save();
                    return Json(new JsonObject { ["ProcessedOperationsList"] = processed });
                }
            });

            app.MapPost("/104/FileUpload/{fileName}", async (HttpContext context, string fileName) =>
            {
                var caller = context.GetCaller();
                var query = context.Request.Query;
                var folder = Path.Combine(store.StateFolder, "files", caller.UserName);
                Directory.CreateDirectory(folder);
                var path = Path.Combine(folder, Path.GetFileName($"{fileName}.{query["format"]}"));
                using (var file = File.Create(path))
                {
                    // A compressed upload is kept as the file it was before the app gzipped it.
                    var body = string.Equals(query["compressed"], "True", StringComparison.OrdinalIgnoreCase)
                        ? new GZipStream(context.Request.Body, CompressionMode.Decompress)
                        : context.Request.Body;
                    await body.CopyToAsync(file);
                }
                lock (store.Lock)
                {
                    store.Array("Files").Add(new JsonObject
                    {
                        ["UserName"] = caller.UserName,
                        ["FileName"] = fileName,
                        ["Type"] = query["type"].ToString(),
                        ["Format"] = query["format"].ToString(),
                        ["Session"] = query["session"].ToString(),
                        ["Path"] = path,
                        ["Length"] = new FileInfo(path).Length
                    });
                    store.Save();
                }
                return Json(JsonValue.Create(true));
            });

            app.MapPost("/100/RegisterPush/{deviceId}", (HttpContext context, string deviceId) =>
            {
                var registrationId = context.Request.Query["registrationid"].ToString();
                lock (store.Lock)
                {
                    store.Section("PushRegistrations")[deviceId] = new JsonObject
                    {
                        ["UserName"] = context.GetCaller().UserName,
                        ["RegistrationID"] = registrationId,
                        ["Platform"] = context.Request.Query["platform"].ToString()
                    };
                    store.Save();
                }
                return Json(JsonValue.Create(registrationId));
            });

            app.MapPost("/100/FranchiseGpsInfo", async (HttpContext context) =>
            {
                var request = await ReadJsonAsync(context.Request);
                var franchiseId = ServerStore.Text(request, "FranchiseId");
                lock (store.Lock)
                {
                    // The last position each user of the franchise sent with its sync requests.
                    var positions = store.Section("UsersGps")
                        .Where(p => p.Key.StartsWith(franchiseId ?? "\0", StringComparison.Ordinal))
                        .Select(p => p.Value.DeepClone())
                        .ToArray();
                    return Json(new JsonObject { ["UsersGps"] = new JsonArray(positions) });
                }
            });
        }

        public static string ServiceUid(JsonObject service) => ServerStore.RecordUid(service, $"service/{ServerStore.Text(service, "Number")}");

        public static string MessageUid(JsonObject message) => ServerStore.RecordUid(message, $"message/{ServerStore.Text(message, "MessageType")}/{ServerStore.Text(message, "ID")}");

        /// <summary>
        /// A record without the field is for everyone.
        /// </summary>
        private static bool IsFor(JsonObject item, string field, string value)
        {
            var given = ServerStore.Text(item, field);
            return string.IsNullOrEmpty(given) || given == value;
        }

        /// <summary>
        /// "{ServerUrl}" in a record's text becomes the address the app called, so the courier
        /// parameters point at this server.
        /// </summary>
        private static JsonObject ReferenceRecord(JsonObject record, string serverUrl)
        {
            return new JsonObject
            {
                ["MessageType"] = ServerStore.Text(record, "MessageType"),
                ["ID"] = ServerStore.Text(record, "ID"),
                ["Text"] = ServerStore.Text(record, "Text")?.Replace("{ServerUrl}", serverUrl)
            };
        }

        /// <summary>
        /// The users of the caller's franchise go to the app as credentials records ("u"), in the
        /// text layout the app's Credentials.Parse reads.
        /// </summary>
        private static (string, JsonObject) CredentialsRecord(JsonObject user)
        {
            var userName = ServerStore.Text(user, "FranchiseID") + ServerStore.Text(user, "UserID");
            var fields = new[] { "Password", "Profile", "ValidUntil", "PointCornerType", "PointCornerCode", "PointCornerRootType",
                                 "PointCornerRootCode", "Name", "FiscalIdType", "FiscalId", "Phone", "VehicleType" };
            var record = new JsonObject
            {
                ["MessageType"] = "u",
                ["ID"] = userName,
                ["Text"] = string.Join("|", fields.Select(f => ServerStore.Text(user, f) ?? ""))
            };
            return (ServerStore.RecordUid(new JsonObject(), "user/" + userName), record);
        }

        /// <summary>
        /// The position ("latitude;longitude") a sync request carries is kept as the user's last
        /// one, in the shape FranchiseGpsInfo answers.
        /// </summary>
        private static void KeepGps(ServerStore store, Caller caller, JsonObject request)
        {
            var gps = ServerStore.Text(request, "GpsInformation");
            if (string.IsNullOrEmpty(gps))
            {
                return;
            }
            var device = store.Array("Devices").OfType<JsonObject>().FirstOrDefault(d => ServerStore.Text(d, "DeviceID") == caller.DeviceID);
            store.Section("UsersGps")[caller.UserName] = new JsonObject
            {
                ["UserId"] = caller.UserID,
                ["Username"] = caller.UserName,
                ["GpsInformation"] = gps,
                ["LastSyncTime"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
                ["DeviceModel"] = ServerStore.Text(device, "Model") ?? "",
                ["ESN"] = caller.DeviceID
            };
        }

        public static async Task<JsonObject> ReadJsonAsync(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text)
                ? new JsonObject(ServerStore.NodeOptions)
                : JsonNode.Parse(text, ServerStore.NodeOptions) as JsonObject ?? new JsonObject(ServerStore.NodeOptions);
        }

        public static IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");
    }
}
