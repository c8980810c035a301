// Stand-in for the company's server written for this project: the parcel locker API that
// CourierService (021) calls, under /courier. Clients get a token with their id and secret; the
// deposits take the free boxes of the data file's CourierBoxes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PelviDor.Server
{
    public static class CourierEndpoints
    {
        private const string Deposited = "deposited";
        private const string Cancelled = "cancelled";

        public static void Map(WebApplication app, ServerStore store)
        {
            app.MapPost("/courier/Token", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                lock (store.Lock)
                {
                    var client = store.Array("CourierClients").OfType<JsonObject>()
                        .FirstOrDefault(c => ServerStore.Text(c, "ClientId") == form["client_id"]);
                    if (client == null || ServerStore.Text(client, "ClientSecret") != form["client_secret"])
                    {
                        return Error(StatusCodes.Status401Unauthorized, "invalid_client", "Unknown client or wrong secret");
                    }
                    if (form["grant_type"] != "client_credentials" || form["scope"] != "courier" || string.IsNullOrEmpty(form["external_id"]))
                    {
                        return Error(StatusCodes.Status400BadRequest, "invalid_request", "grant_type, scope or external_id not accepted");
                    }
                    var lifetime = store.Setting("CourierTokenLifetime", 3600);
                    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
                    store.Section("CourierTokens")[token] = new JsonObject
                    {
                        ["ClientId"] = ServerStore.Text(client, "ClientId"),
                        ["ExternalId"] = form["external_id"].ToString(),
                        ["ExpiresAt"] = DateTime.UtcNow.AddSeconds(lifetime)
                    };
                    store.Save();
                    return SyncEndpoints.Json(new JsonObject
                    {
                        ["access_token"] = token,
                        ["expires_in"] = lifetime,
                        ["token_type"] = "Bearer",
                        ["scope"] = "courier"
                    });
                }
            });

            app.MapPost("/courier/deliveries", async (HttpContext context) =>
            {
                var form = await context.Request.ReadFormAsync();
                lock (store.Lock)
                {
                    if (!HasToken(context, store))
                    {
                        return InvalidToken();
                    }
                    var tracking = form["tracking"].ToString();
                    if (string.IsNullOrEmpty(tracking) || string.IsNullOrEmpty(form["label_code"]) || string.IsNullOrEmpty(form["recipient_phone"]))
                    {
                        return Error(StatusCodes.Status400BadRequest, "missing_fields", "tracking, label_code and recipient_phone are required");
                    }
                    var deposits = store.Section("Deposits");
                    var previous = deposits[tracking] as JsonObject;
                    if (ServerStore.Text(previous, "State") == Deposited)
                    {
                        return Error(StatusCodes.Status400BadRequest, "duplicated_trackings", $"Tracking {tracking} is already deposited");
                    }
                    var box = FreeBoxes(store).FirstOrDefault();
                    if (box == null)
                    {
                        return Error(StatusCodes.Status400BadRequest, "no_boxes_available", "No free box");
                    }
                    var deposit = new JsonObject
                    {
                        ["State"] = Deposited,
                        ["Box"] = box,
                        ["OpeningCode"] = NewOpeningCode(),
                        // A tracking deposited again keeps the events of its earlier deposits.
                        ["Events"] = previous?["Events"]?.DeepClone() ?? new JsonArray()
                    };
                    foreach (var field in form)
                    {
                        deposit[field.Key] = field.Value.ToString();
                    }
                    deposits[tracking] = deposit;
                    AddEvent(deposit, tracking, Deposited);
                    store.Save();
                    return BoxInfo(deposit);
                }
            });

            app.MapDelete("/courier/deliveries/{tracking}", (HttpContext context, string tracking) =>
            {
                lock (store.Lock)
                {
                    if (!HasToken(context, store))
                    {
                        return InvalidToken();
                    }
                    if (!(store.Section("Deposits")[tracking] is JsonObject deposit) || ServerStore.Text(deposit, "State") != Deposited)
                    {
                        return Results.NotFound();
                    }
                    deposit["State"] = Cancelled;
                    AddEvent(deposit, tracking, Cancelled);
                    store.Save();
                    return Results.NoContent();
                }
            });

            app.MapPost("/courier/deliveries/{tracking}/retry", async (HttpContext context, string tracking) =>
            {
                var form = await context.Request.ReadFormAsync();
                lock (store.Lock)
                {
                    if (!HasToken(context, store))
                    {
                        return InvalidToken();
                    }
                    if (!(store.Section("Deposits")[tracking] is JsonObject deposit) || ServerStore.Text(deposit, "State") != Deposited)
                    {
                        return Results.NotFound();
                    }
                    // A wrong code gets a new code in the same box, a box too small another box.
                    var reason = form["reason"].ToString();
                    if (reason == "box_size")
                    {
                        var box = FreeBoxes(store).FirstOrDefault();
                        if (box == null)
                        {
                            return Error(StatusCodes.Status400BadRequest, "no_boxes_available", "No free box");
                        }
                        deposit["Box"] = box;
                    }
                    else if (reason != "wrong_code")
                    {
                        return Error(StatusCodes.Status400BadRequest, "invalid_reason", $"Unknown reason {reason}");
                    }
                    deposit["OpeningCode"] = NewOpeningCode();
                    AddEvent(deposit, tracking, "retry_" + reason);
                    store.Save();
                    return BoxInfo(deposit);
                }
            });

            app.MapGet("/courier/deliveries/{tracking}/events", (HttpContext context, string tracking) =>
            {
                lock (store.Lock)
                {
                    if (!HasToken(context, store))
                    {
                        return InvalidToken();
                    }
                    if (!(store.Section("Deposits")[tracking] is JsonObject deposit))
                    {
                        return Results.NotFound();
                    }
                    return SyncEndpoints.Json(deposit["Events"].DeepClone());
                }
            });
        }

        private static bool HasToken(HttpContext context, ServerStore store)
        {
            var header = context.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var token = store.Section("CourierTokens")[header.Substring(7).Trim()] as JsonObject;
            return token != null && token["ExpiresAt"].GetValue<DateTime>() > DateTime.UtcNow;
        }

        private static IEnumerable<string> FreeBoxes(ServerStore store)
        {
            var used = store.Section("Deposits").Select(d => d.Value as JsonObject)
                .Where(d => ServerStore.Text(d, "State") == Deposited)
                .Select(d => ServerStore.Text(d, "Box"))
                .ToHashSet();
            return store.Array("CourierBoxes").Select(b => b.GetValue<string>()).Where(b => !used.Contains(b));
        }

        private static string NewOpeningCode() => RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");

        private static void AddEvent(JsonObject deposit, string tracking, string eventType)
        {
            deposit["Events"].AsArray().Add(new JsonObject
            {
                ["tracking"] = tracking,
                ["event_type"] = eventType,
                ["occurred_on"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ")
            });
        }

        private static IResult BoxInfo(JsonObject deposit)
        {
            return SyncEndpoints.Json(new JsonObject
            {
                ["box_number"] = ServerStore.Text(deposit, "Box"),
                ["opening_code"] = ServerStore.Text(deposit, "OpeningCode")
            });
        }

        private static IResult InvalidToken() => Error(StatusCodes.Status401Unauthorized, "invalid_token", "Missing or expired token");

        private static IResult Error(int status, string code, string message)
        {
            var body = new JsonObject { ["code"] = code, ["message"] = message, ["detail"] = "" };
            return Results.Text(body.ToJsonString(), "application/json", statusCode: status);
        }
    }
}
