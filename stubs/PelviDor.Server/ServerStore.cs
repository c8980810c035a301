// Stand-in for the company's server written for this project: the server's data. It starts from the
// data file (users, devices, franchises, services, reference data, messages) and keeps every change
// the app makes in the state file, which is read instead of the data file on the next start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace PelviDor.Server
{
    public sealed class ServerStore
    {
        public static readonly JsonNodeOptions NodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        private static readonly string[] _objectSections = { "Versions", "Snapshots", "PushRegistrations", "UsersGps", "Orders", "CourierTokens", "Deposits", "OperationKinds", "StatisticsSent", "G3Answers" };
        private static readonly string[] _arraySections = { "Franchises", "Users", "Devices", "Services", "ReferenceRecords", "UserMessages", "Operations", "Files", "CourierClients", "CourierBoxes", "PaymentProviders" };

        private static readonly Regex _dateToken = new Regex(@"\{Today(?<offset>[+-]\d+)?(?::(?<format>[^}]+))?\}");

        private readonly string _stateFile;
        private readonly DateTime _started = DateTime.UtcNow;

        public ServerStore(string dataFile, string stateFile)
        {
            _stateFile = stateFile;
            var source = File.Exists(stateFile) ? stateFile : dataFile;
            Root = JsonNode.Parse(File.ReadAllText(source), NodeOptions).AsObject();
            foreach (var name in _objectSections)
            {
                Root[name] ??= new JsonObject(NodeOptions);
            }
            foreach (var name in _arraySections)
            {
                Root[name] ??= new JsonArray(NodeOptions);
            }
            Root["Version"] ??= 1L;
        }

        /// <summary>
        /// The working document; callers hold <see cref="Lock"/> while they read or change it.
        /// </summary>
        public JsonObject Root { get; }

        public object Lock { get; } = new object();

        public string StateFolder => Path.GetDirectoryName(Path.GetFullPath(_stateFile));

        public JsonArray Array(string name) => Root[name].AsArray();

        public JsonObject Section(string name) => Root[name].AsObject();

        public int Setting(string name, int defaultValue) => Root[name]?.GetValue<int>() ?? defaultValue;

        public void Save()
        {
            File.WriteAllText(_stateFile, Root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        #region Users and devices

        /// <summary>
        /// The login name is the five-character franchise followed by the user id.
        /// </summary>
        public JsonObject FindUser(string userName)
        {
            if (string.IsNullOrEmpty(userName) || userName.Length <= 5)
            {
                return null;
            }
            var franchiseId = userName.Substring(0, 5);
            var userId = userName.Substring(5);
            return Array("Users").OfType<JsonObject>()
                .FirstOrDefault(u => Text(u, "FranchiseID") == franchiseId && Text(u, "UserID") == userId);
        }

        /// <summary>
        /// The franchise's day, in its time zone (as FranchiseDate answers).
        /// </summary>
        public DateTime Today(string franchiseId) => FranchiseTime(franchiseId, DateTime.UtcNow).Date;

        /// <summary>
        /// The franchise's day when the server started, which the data's dates are relative to.
        /// </summary>
        public DateTime StartDay(string franchiseId) => FranchiseTime(franchiseId, _started).Date;

        public DateTime FranchiseTime(string franchiseId, DateTime utc)
        {
            var zone = TimeZoneInfo.FindSystemTimeZoneById(Text(FindFranchise(franchiseId), "TimeZone") ?? "UTC");
            return TimeZoneInfo.ConvertTimeFromUtc(utc, zone);
        }

        public JsonObject FindFranchise(string franchiseId)
        {
            return Array("Franchises").OfType<JsonObject>().FirstOrDefault(f => Text(f, "FranchiseID") == franchiseId);
        }

        /// <summary>
        /// Decides how the server sees the terminal: its device must be registered to the caller's
        /// franchise, and the app version must reach the franchise's minimum. The numbers sent are
        /// the data file's TerminalValidationCodes.
        /// </summary>
        public int TerminalValidation(Caller caller, string deviceId, int? appVersion)
        {
            var codes = Section("TerminalValidationCodes");
            var device = Array("Devices").OfType<JsonObject>().FirstOrDefault(d => Text(d, "DeviceID") == deviceId);
            if (device == null || Text(device, "FranchiseID") != caller.FranchiseID)
            {
                return codes["UnknownDevice"].GetValue<int>();
            }
            var minVersion = FindFranchise(caller.FranchiseID)?["MinAppVersion"]?.GetValue<int>();
            if (appVersion.HasValue && minVersion.HasValue && appVersion.Value < minVersion.Value)
            {
                return codes["VersionObsolete"].GetValue<int>();
            }
            return codes["Valid"].GetValue<int>();
        }

        #endregion

        #region Versions and snapshots

        /// <summary>
        /// A record's row version is the server's change counter at its last change, eight bytes
        /// big-endian like a database rowversion.
        /// </summary>
        public long VersionOf(string recordUid) => Section("Versions")[recordUid]?.GetValue<long>() ?? 1;

        public void Touch(string recordUid)
        {
            var version = Root["Version"].GetValue<long>() + 1;
            Root["Version"] = version;
            Section("Versions")[recordUid] = version;
        }

        public static JsonArray RowVersion(long version)
        {
            var array = new JsonArray();
            for (var shift = 56; shift >= 0; shift -= 8)
            {
                array.Add((byte)(version >> shift));
            }
            return array;
        }

        /// <summary>
        /// Stable id of a record the data file names by its key, e.g. "service/SN1".
        /// </summary>
        public static string RecordUid(JsonObject item, string key)
        {
            var given = Text(item, "RecordUID");
            if (!string.IsNullOrEmpty(given))
            {
                return given;
            }
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(key))).ToString();
        }

        /// <summary>
        /// Compares what the client had at its last snapshot with what it may see now: unknown ids
        /// are new, known ids changed since are updated, known ids no longer visible are deleted.
        /// At most MaxRecordsPerDownload records go in one answer; the next snapshot then holds only
        /// what was sent, so the following call gets the rest.
        /// </summary>
        public Download Diff(string lastSnapshotId, IEnumerable<(string Uid, JsonObject Item)> visible)
        {
            var snapshots = Section("Snapshots");
            var known = (lastSnapshotId != null ? snapshots[lastSnapshotId] as JsonObject : null) ?? new JsonObject();
            var current = visible.OrderBy(v => VersionOf(v.Uid)).ToList();
            var currentIds = new HashSet<string>(current.Select(v => v.Uid));
            var download = new Download();
            var next = new JsonObject();
            foreach (var pair in known)
            {
                if (currentIds.Contains(pair.Key))
                {
                    next[pair.Key] = pair.Value.GetValue<long>();
                }
                else
                {
                    download.Deleted.Add(pair.Key);
                }
            }
            var max = Setting("MaxRecordsPerDownload", 500);
            foreach (var (uid, item) in current)
            {
                var version = VersionOf(uid);
                var isNew = known[uid] == null;
                if (!isNew && version <= known[uid].GetValue<long>())
                {
                    continue;
                }
                if (download.New.Count + download.Updated.Count >= max)
                {
                    download.MaxNrRecordsHit = true;
                    break;
                }
                var copy = item.DeepClone().AsObject();
                copy["RecordUID"] = uid;
                copy["RowVersion"] = RowVersion(version);
                (isNew ? download.New : download.Updated).Add(copy);
                next[uid] = version;
            }
            download.SnapshotId = Guid.NewGuid().ToString();
            snapshots[download.SnapshotId] = next;
            return download;
        }

        #endregion

        /// <summary>
        /// A copy of the record whose texts have "{Today}", "{Today-1}", "{Today+1}", ... (a day
        /// relative to <paramref name="day"/>, written yyyy-MM-dd, or in the format given after a
        /// colon, e.g. "{Today+1:yyyyMMdd}") replaced by that day; a record without them is
        /// returned as it is.
        /// </summary>
        public static JsonObject WithDates(JsonObject item, DateTime day)
        {
            if (!item.Any(p => p.Value?.GetValueKind() == JsonValueKind.String && p.Value.GetValue<string>().Contains("{Today")))
            {
                return item;
            }
            var copy = item.DeepClone().AsObject();
            foreach (var name in copy.Where(p => p.Value?.GetValueKind() == JsonValueKind.String).Select(p => p.Key).ToList())
            {
                copy[name] = _dateToken.Replace(copy[name].GetValue<string>(), m => day
                    .AddDays(m.Groups["offset"].Success ? int.Parse(m.Groups["offset"].Value) : 0)
                    .ToString(m.Groups["format"].Success ? m.Groups["format"].Value : "yyyy-MM-dd"));
            }
            return copy;
        }

        public static string Text(JsonObject item, string name)
        {
            var node = item?[name];
            return node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
        }
    }

    public sealed class Download
    {
        public List<JsonObject> New { get; } = new List<JsonObject>();
        public List<JsonObject> Updated { get; } = new List<JsonObject>();
        public List<string> Deleted { get; } = new List<string>();
        public string SnapshotId { get; set; }
        public bool MaxNrRecordsHit { get; set; }

        /// <summary>
        /// The answer's fields shared by every sync response; the lists are added under the names
        /// each response uses.
        /// </summary>
        public JsonObject ToResponse(string newName, string updatedName, string deletedName)
        {
            return new JsonObject
            {
                [newName] = new JsonArray(New.Select(n => (JsonNode)n).ToArray()),
                [updatedName] = new JsonArray(Updated.Select(n => (JsonNode)n).ToArray()),
                [deletedName] = new JsonArray(Deleted.Select(d => (JsonNode)d).ToArray()),
                ["NewSnapshotUID"] = SnapshotId,
                ["TransferedItems"] = New.Count + Updated.Count + Deleted.Count,
                ["MaxNrRecordsHit"] = MaxNrRecordsHit
            };
        }
    }
}
