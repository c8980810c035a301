// Stand-in for the company's server written for this project: the payment order calls of
// MobilePaymentRemoteStore (027). A billing stand-in: the payment provider can't be had, so an order
// the server accepts stays unpaid (CheckOrder answers ORDER_NOT_PAID); only a test's own call of
// MarkPaid marks it paid.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace PelviDor.Server
{
    public static class PaymentEndpoints
    {
        private const string ResultOK = "true";
        private const string ResultKO = "false";

        public static void Map(WebApplication app, ServerStore store)
        {
            app.MapPost("/100/SetOrder", async (HttpContext context) =>
            {
                var order = await SyncEndpoints.ReadJsonAsync(context.Request);
                var provider = ServerStore.Text(order, "PaymentProvider");
                var mobile = ServerStore.Text(order, "Mobile") ?? "";
                lock (store.Lock)
                {
                    // The amount travels in cents as text.
                    string error = null;
                    if (!store.Array("PaymentProviders").Select(p => p.GetValue<string>()).Contains(provider))
                    {
                        error = "UNKNOWN_PROVIDER";
                    }
                    else if (!int.TryParse(ServerStore.Text(order, "Amount"), out var cents) || cents <= 0)
                    {
                        error = "INVALID_AMOUNT";
                    }
                    else if (mobile.Length < 9 || !mobile.All(char.IsDigit))
                    {
                        error = "INVALID_MOBILE";
                    }
                    if (error != null)
                    {
                        return SyncEndpoints.Json(OrderOut("", ResultKO, error));
                    }
                    var orderId = Guid.NewGuid().ToString("N");
                    var kept = order.DeepClone().AsObject();
                    kept["UserName"] = context.GetCaller().UserName;
                    kept["State"] = "Unpaid";
                    store.Section("Orders")[orderId] = kept;
                    store.Save();
                    Console.WriteLine($"SetOrder from {context.GetCaller().UserID}: order {orderId} of {ServerStore.Text(order, "Amount")} cents to {mobile} is Unpaid");
                    return SyncEndpoints.Json(OrderOut(orderId, ResultOK, ""));
                }
            });

            app.MapGet("/100/CheckOrder/{provider}/{orderId}", (HttpContext context, string provider, string orderId) =>
            {
                lock (store.Lock)
                {
                    var order = FindOrder(store, provider, orderId);
                    if (order == null)
                    {
                        return SyncEndpoints.Json(OrderOut(orderId, ResultKO, "ORDER_NOT_FOUND"));
                    }
                    Console.WriteLine($"CheckOrder from {context.GetCaller().UserID}: order {orderId} is {ServerStore.Text(order, "State")}");
                    switch (ServerStore.Text(order, "State"))
                    {
                        case "Cancelled":
                            return SyncEndpoints.Json(OrderOut(orderId, ResultKO, "ORDER_CANCELLED"));
                        case "Paid":
                            return SyncEndpoints.Json(OrderOut(orderId, ResultOK, ""));
                        default:
                            return SyncEndpoints.Json(OrderOut(orderId, ResultKO, "ORDER_NOT_PAID"));
                    }
                }
            });

            app.MapPut("/100/CancelOrder/{provider}/{orderId}", (HttpContext context, string provider, string orderId) =>
            {
                lock (store.Lock)
                {
                    var order = FindOrder(store, provider, orderId);
                    if (order == null)
                    {
                        return SyncEndpoints.Json(OrderOut(orderId, ResultKO, "ORDER_NOT_FOUND"));
                    }
                    order["State"] = "Cancelled";
                    store.Save();
                    Console.WriteLine($"CancelOrder from {context.GetCaller().UserID}: order {orderId} is Cancelled");
                    return SyncEndpoints.Json(OrderOut(orderId, ResultOK, ""));
                }
            });
        }

        /// <summary>
        /// For tests only: marks an accepted order paid, as the provider would once the customer pays.
        /// </summary>
        public static void MarkPaid(ServerStore store, string orderId)
        {
            lock (store.Lock)
            {
                ((JsonObject)store.Section("Orders")[orderId])["State"] = "Paid";
                store.Save();
            }
        }

        private static JsonObject FindOrder(ServerStore store, string provider, string orderId)
        {
            var order = store.Section("Orders")[orderId] as JsonObject;
            return order != null && ServerStore.Text(order, "PaymentProvider") == provider ? order : null;
        }

        private static JsonObject OrderOut(string orderId, string resultCode, string resultDetail)
        {
            return new JsonObject
            {
                ["OrderId"] = orderId,
                ["ResultCode"] = resultCode,
                ["ResultDetail"] = resultDetail
            };
        }
    }
}
