// Stand-in for the company's server written for this project: the driver's daily statistics, user
// messages of the statistics type ("date|description|order|value", the app's StatisticMessage),
// counted from the operations the driver uploaded today.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace PelviDor.Server
{
    public static class DailyStatistics
    {
        private const string StatisticsType = "11";

        /// <summary>
        /// The statistics of the caller's day; a value that changed raises its row version, so
        /// the next download carries it.
        /// </summary>
        public static IEnumerable<(string Uid, JsonObject Item)> For(ServerStore store, Caller caller)
        {
            var kinds = store.Section("OperationKinds");
            string KindOf(string type) => kinds.FirstOrDefault(k => k.Value.AsArray().Any(n => n.GetValue<string>() == type)).Key;
            var today = store.Array("Operations").OfType<JsonObject>()
                .Where(o => ServerStore.Text(o, "UserName") == caller.UserName
                            && DateTime.TryParse(ServerStore.Text(o, "OperationTime"), out var time) && time.Date == DateTime.Today)
                .Select(o => (Kind: KindOf(ServerStore.Text(o, "OperationType")), ServiceType: ServiceTypeOf(store, o)))
                .ToList();
            var values = new[]
            {
                ("Entregas realizadas", today.Count(o => o.Kind == "Finish" && o.ServiceType == "1")),
                ("Recogidas realizadas", today.Count(o => o.Kind == "Finish" && o.ServiceType == "2")),
                ("Incidencias", today.Count(o => o.Kind == "Issue")),
                ("Operaciones enviadas", today.Count)
            };
            var date = DateTime.Today.ToString("yyyy-MM-dd");
            for (var order = 1; order <= values.Length; order++)
            {
                var (description, count) = values[order - 1];
                var uid = ServerStore.RecordUid(new JsonObject(), $"statistic/{caller.UserName}/{order}");
                var text = $"{date}|{description}|{order}|{count}";
                if (ServerStore.Text(store.Section("StatisticsSent"), uid) != text)
                {
                    store.Section("StatisticsSent")[uid] = text;
                    store.Touch(uid);
                }
                yield return (uid, new JsonObject { ["MessageType"] = StatisticsType, ["ID"] = (900 + order).ToString(), ["Text"] = text });
            }
        }

        private static string ServiceTypeOf(ServerStore store, JsonObject operation)
        {
            var parameters = ServerStore.Text(operation, "Parameters") ?? "";
            return store.Array("Services").OfType<JsonObject>()
                .Where(s => parameters.Contains("\"" + ServerStore.Text(s, "Number") + "\""))
                .Select(s => ServerStore.Text(s, "ServiceType"))
                .FirstOrDefault();
        }
    }
}
