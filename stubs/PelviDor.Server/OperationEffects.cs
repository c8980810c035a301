// Stand-in for the company's server written for this project: what each operation the app uploads
// changes in the server's data. The data file's OperationKinds names the operation types of each
// kind (under every name the app sends them); each applied operation prints
// "<operation> from <user>: <what changed>".
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PelviDor.Server
{
    public static class OperationEffects
    {
        private const string TaskType = "2";
        private const string InternalMessageType = "1";
        private const string ScheduleType = "12";
        private const string FranchiseServiceType = "6";
        private const string MyFranchiseRecipient = "00000";

        /// <summary>
        /// Applies one uploaded operation and tells what it changed.
        /// </summary>
        public static string Apply(ServerStore store, Caller caller, JsonObject operation)
        {
            var type = ServerStore.Text(operation, "OperationType");
            var parameters = ReadParameters(ServerStore.Text(operation, "Parameters"));
            var kind = store.Section("OperationKinds")
                .FirstOrDefault(k => k.Value.AsArray().Any(n => n.GetValue<string>() == type)).Key;
            var change = kind == null ? null : ApplyKind(store, caller, kind, operation, parameters);
            return $"{type} from {caller.UserID}: {change ?? "kept"}";
        }

        private static string ApplyKind(ServerStore store, Caller caller, string kind, JsonObject operation, JsonObject parameters)
        {
            switch (kind)
            {
                case "Task":
                    // A task's text is "subject|text|due date|state|notes" (the app's TaskMessage).
                    return AddMessage(store, caller, TaskType, UserId(caller, Value(parameters, "Recipient")),
                        string.Join("|", Value(parameters, "Subject") ?? "", Value(parameters, "Message") ?? "", Value(parameters, "DueDate") ?? "", Value(parameters, "State") ?? "", Value(parameters, "Notes") ?? ""),
                        Value(parameters, "TaskId"));
                case "Message":
                    // A sent message carries its text in the operation's details and its recipient
                    // in the information: "00000" is the sender's franchise, kept for each of its
                    // drivers; none is everyone, of every franchise.
                    return AddMessage(store, caller, InternalMessageType, null,
                        Value(parameters, "MessageText") ?? ServerStore.Text(operation, "Detail"), Value(parameters, "MessageId"),
                        ServerStore.Text(operation, "Information") == MyFranchiseRecipient ? caller.FranchiseID : null);
                case "TaskState":
                    return ChangeTaskState(store, caller, Value(parameters, "TaskId"), Value(parameters, "State"), Value(parameters, "Notes"));
                case "MessageRead":
                    return Value(parameters, "DeleteDate") != null
                        ? ChangeMessage(store, caller, Value(parameters, "MessageId"), "Deleted", "true")
                        : ChangeMessage(store, caller, Value(parameters, "MessageId"), "ReadDate", Value(parameters, "ReadDate") ?? DateTime.Now.ToString("s"));
                case "VehicleEntry":
                case "VehicleExit":
                    return ChangeSchedule(store, caller, kind, parameters);
                case "ExtraRoute":
                    // The app sends one operation for each stop of the route and its code without
                    // the leading "D": the route is one schedule, the stop at the driver's own
                    // platform (whose code is the franchise), kept under the app's id; the other
                    // stops add none.
                    var route = "D" + Value(parameters, "ExtraRouteId");
                    if (Value(parameters, "ExtraRoutePlatformCode") != caller.FranchiseID)
                    {
                        return $"schedule {route} stop at {Value(parameters, "ExtraRoutePlatformCode")} kept";
                    }
                    return AddSchedule(store, caller, route, Value(parameters, "ExtraRouteName"), Value(parameters, "ExtraRouteServiceTypeId"),
                        Value(parameters, "ExtraRouteVehicleTypeId"), Value(parameters, "PredictedEnterDate"), Value(parameters, "PredictedExitDate"), Value(parameters, "ExtraRouteProviderLicensePlate"), "", "",
                        Value(parameters, "ExtraRouteRecordUid"));
                case "AddVehicle":
                    // A franchise vehicle's schedule is of the franchise service type, as the app
                    // keeps it, under the app's id.
                    return AddSchedule(store, caller, Value(parameters, "RouteId"), Value(parameters, "RouteName"), FranchiseServiceType,
                        Value(parameters, "VehicleType"), Value(parameters, "EntryDate"), "", Value(parameters, "LicensePlate"), "0", Value(parameters, "EntryDate"),
                        Value(parameters, "RecordUid"));
                case "G3":
                    var captureId = Value(parameters, "CaptureID") ?? "";
                    store.Section("G3Answers")[captureId] = new JsonObject
                    {
                        ["UserName"] = caller.UserName,
                        ["Status"] = Value(parameters, "Status"),
                        ["CaptureType"] = Value(parameters, "CaptureType"),
                        ["SignImage"] = Value(parameters, "SignImage") ?? Value(parameters, "ImageName")
                    };
                    return $"G3 capture {captureId} answered {Value(parameters, "Status")}";
                default:
                    return ApplyToService(store, caller, kind, parameters, ServerStore.Text(operation, "OperationType"));
            }
        }

        /// <summary>
        /// A service operation names its service, or the parent of what it did; the change raises
        /// the service's row version, so the next download carries it.
        /// </summary>
        private static string ApplyToService(ServerStore store, Caller caller, string kind, JsonObject parameters, string type)
        {
            var number = Value(parameters, "ServiceNumber") ?? Value(parameters, "ParentServiceNumber");
            var service = store.Array("Services").OfType<JsonObject>()
                .FirstOrDefault(s => ServerStore.Text(s, "Number") == number && ServerStore.Text(s, "AssignedFranchiseID") == caller.FranchiseID);
            if (service == null)
            {
                return null;
            }
            var isPicking = ServerStore.Text(service, "ServiceType") == "2";
            string change;
            switch (kind)
            {
                case "Finish":
                    service["CurrentState"] = isPicking ? "FIR" : "FIN";
                    if (int.TryParse(Value(parameters, "VolumesProcessed"), out var volumes))
                    {
                        service["DeliveredVolumes"] = volumes;
                    }
                    change = "is " + service["CurrentState"];
                    // A delivery with a return to pick tells whether the driver picked it.
                    if (Value(parameters, "PickedReturn") == "1")
                    {
                        service["ReturnPicked"] = Value(parameters, "ReturnNumber") ?? number;
                        change += $", its return {service["ReturnPicked"]} picked";
                    }
                    break;
                case "PartialDelivery":
                    // Some of the service's volumes are delivered; the service stays as it is, so
                    // the download does not carry it again.
                    return $"service {number} is partly delivered ({Value(parameters, "VolumesProcessed")} volumes)";
                case "Issue":
                    service["CurrentState"] = isPicking ? "INR" : "INC";
                    service["IssueCode"] = Value(parameters, "G3code");
                    change = $"is {service["CurrentState"]} ({Value(parameters, "G3code")})";
                    break;
                case "Cancel":
                    service["CurrentState"] = "D";
                    change = "is D";
                    break;
                case "Reopen":
                    service["CurrentState"] = isPicking ? "REC" : "PEN";
                    change = "is " + service["CurrentState"];
                    break;
                case "SelfAssign":
                    service["AssignedMessengerID"] = caller.UserID;
                    change = "is assigned to " + caller.UserID;
                    break;
                case "Take":
                    // Taken at the platform, or for distribution: the driver's, in the state the
                    // operation gives (72 picked in platform, 16 to distribute).
                    service["AssignedMessengerID"] = caller.UserID;
                    service["FinalState"] = Value(parameters, "State") ?? ServerStore.Text(service, "FinalState");
                    change = $"is taken by {caller.UserID}" + (Value(parameters, "State") == null ? "" : $" in state {Value(parameters, "State")}");
                    break;
                case "Arrival":
                    service["ArrivedVolumes"] = Value(parameters, "PartialVolumes");
                    change = $"arrived from the platform ({Value(parameters, "PartialVolumes")} volumes read)";
                    break;
                case "Mark":
                    // A delivery, picking, service or transit marking: the state the driver marked (its G3
                    // code), with the driver's notes if any.
                    service["MarkedState"] = Value(parameters, "G3code");
                    service["MarkNotes"] = Value(parameters, "Notes");
                    change = "is marked" + (Value(parameters, "G3code") == null ? "" : " " + Value(parameters, "G3code"))
                        + (Value(parameters, "Notes") == null ? "" : $" ({Value(parameters, "Notes")})");
                    break;
                case "Unassign":
                    service["AssignedMessengerID"] = "";
                    change = "is unassigned";
                    break;
                case "Regression":
                    // The service goes back to the state the driver chose (its G3 code).
                    service["RegressionState"] = Value(parameters, "G3code");
                    change = $"regressed to {Value(parameters, "G3code")}";
                    break;
                case "Removed":
                    // The device tells that a service the download no longer lists (finished,
                    // cancelled or given to another driver) left it; the service stays as it is.
                    return $"service {number} left the device of {Value(parameters, "Messenger") ?? caller.UserID}";
                case "Platform":
                    // Platform work (departure, arrival, pass, review, withhold, pre-classification):
                    // the service's last platform operation and the franchise whose platform it names.
                    service["PlatformOperation"] = type;
                    service["Platform"] = Value(parameters, "Franchise") ?? caller.FranchiseID;
                    change = $"is at platform {service["Platform"]} ({type})";
                    break;
                case "Vehicle":
                    // A load names the route the vehicle leaves on; an unload clears it.
                    var loaded = type.StartsWith("Load", StringComparison.Ordinal);
                    service["VehicleRoute"] = loaded ? Value(parameters, "RouteCode") : "";
                    change = $"is {(loaded ? "loaded on" : "unloaded from")} route {Value(parameters, "RouteCode")} ({Value(parameters, "LicensePlate") ?? "no plate"})";
                    break;
                case "PointCorner":
                    // A service left in, taken from or moved towards a point corner keeps the
                    // corner the operation names: the driver's own, the one chosen, or none.
                    service["PointCorner"] = Value(parameters, "PointCodeOperation") ?? "";
                    change = Value(parameters, "PointCodeOperation") == null
                        ? "with no point corner"
                        : $"with point corner {Value(parameters, "PointCodeOperation")} ({Value(parameters, "PointNameOperation")})";
                    break;
                case "Position":
                    if (!double.TryParse(Value(parameters, "Latitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                        || !double.TryParse(Value(parameters, "Longitude"), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                    {
                        return null;
                    }
                    service["Latitud"] = latitude;
                    service["Longitud"] = longitude;
                    change = $"is at {latitude.ToString(CultureInfo.InvariantCulture)};{longitude.ToString(CultureInfo.InvariantCulture)}";
                    break;
                default:
                    return null;
            }
            service["LastChangeSourceUser"] = caller.UserID;
            store.Touch(SyncEndpoints.ServiceUid(service));
            return $"service {number} {change}";
        }

        /// <summary>
        /// A task or message made on the device keeps the device's id (AppID), by which its later
        /// changes name it; the sender's device already holds it, so it is not sent back there.
        /// </summary>
        private static string AddMessage(ServerStore store, Caller caller, string messageType, string userId, string text, string appId = null,
                                         string franchiseId = "", string recordUid = null)
        {
            var messages = store.Array("UserMessages");
            var id = messages.OfType<JsonObject>().Select(m => int.TryParse(ServerStore.Text(m, "ID"), out var n) ? n : 0).DefaultIfEmpty().Max() + 1;
            var message = new JsonObject
            {
                ["MessageType"] = messageType,
                ["ID"] = id.ToString(),
                ["FranchiseID"] = franchiseId == "" ? caller.FranchiseID : franchiseId,
                ["UserID"] = userId,
                ["Text"] = text ?? "",
                ["SentBy"] = caller.UserID,
                ["AppID"] = appId,
                ["RecordUID"] = recordUid
            };
            messages.Add(message);
            return $"{(messageType == TaskType ? "task" : "message")} {id} kept for {userId ?? (franchiseId == null ? "everyone" : "the drivers of " + message["FranchiseID"])}";
        }

        private static string ChangeMessage(ServerStore store, Caller caller, string id, string field, string value)
        {
            var message = FindMessage(store, caller, id);
            if (message == null)
            {
                return null;
            }
            // Not sent again: the device made the change, and a message record carries no state,
            // so it would arrive unread again.
            message[field] = value;
            return $"message {id} {field} {value}";
        }

        /// <summary>
        /// The task's new state is the fourth field of its text, the driver's notes the fifth.
        /// </summary>
        private static string ChangeTaskState(ServerStore store, Caller caller, string id, string state, string notes)
        {
            var task = FindMessage(store, caller, id);
            if (task == null)
            {
                return null;
            }
            var fields = ServerStore.Text(task, "Text").Split('|').ToList();
            while (fields.Count < 5)
            {
                fields.Add("");
            }
            fields[3] = state ?? "";
            fields[4] = notes ?? fields[4];
            task["Text"] = string.Join("|", fields);
            store.Touch(SyncEndpoints.MessageUid(task));
            return $"task {id} is in state {state}" + (notes == null ? "" : $", notes \"{notes}\"");
        }

        /// <summary>
        /// A recipient given by its login name (franchise and user id) is the user id.
        /// </summary>
        private static string UserId(Caller caller, string recipient)
        {
            if (string.IsNullOrEmpty(recipient))
            {
                return caller.UserID;
            }
            return recipient.Length > 5 && recipient.StartsWith(caller.FranchiseID, StringComparison.Ordinal) ? recipient.Substring(5) : recipient;
        }

        /// <summary>
        /// The caller names the messages it downloads: those of its franchise and those of none
        /// (for everyone).
        /// </summary>
        private static JsonObject FindMessage(ServerStore store, Caller caller, string id)
        {
            return store.Array("UserMessages").OfType<JsonObject>()
                .FirstOrDefault(m => (ServerStore.Text(m, "ID") == id || ServerStore.Text(m, "AppID") == id)
                                     && (string.IsNullOrEmpty(ServerStore.Text(m, "FranchiseID")) || ServerStore.Text(m, "FranchiseID") == caller.FranchiseID));
        }

        /// <summary>
        /// A schedule's text is "route|description|service type|vehicle type|predicted entry|
        /// predicted exit|seal|licence plate|active|exit time|entry time|user" (the app's
        /// UserMessageToScheduleConverter); entry and exit fill the times, seal and plate. An empty
        /// "active" lists the route for entry, "0" for exit.
        /// </summary>
        private static string ChangeSchedule(ServerStore store, Caller caller, string kind, JsonObject parameters)
        {
            var schedule = FindSchedule(store, caller, Value(parameters, "VehicleScheduleId"), Value(parameters, "VehicleRouteCode"));
            if (schedule == null)
            {
                return null;
            }
            var fields = ServerStore.Text(schedule, "Text").Split('|').Concat(Enumerable.Repeat("", 12)).Take(12).ToArray();
            var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            fields[6] = Value(parameters, "VehicleSecurityRibbon") ?? fields[6];
            fields[7] = Value(parameters, "VehicleLicensePlate") ?? fields[7];
            // An entered vehicle waits for its exit (not active); one that left is done (active).
            fields[8] = kind == "VehicleEntry" ? "0" : "1";
            fields[kind == "VehicleEntry" ? 10 : 9] = now;
            fields[11] = caller.UserName;
            schedule["Text"] = string.Join("|", fields);
            store.Touch(SyncEndpoints.MessageUid(schedule));
            return $"schedule {fields[0]} {(kind == "VehicleEntry" ? "entered" : "left")} at {now}";
        }

        private static JsonObject FindSchedule(ServerStore store, Caller caller, string scheduleId, string routeCode)
        {
            return store.Array("UserMessages").OfType<JsonObject>()
                .Where(m => ServerStore.Text(m, "MessageType") == ScheduleType && ServerStore.Text(m, "FranchiseID") == caller.FranchiseID)
                .FirstOrDefault(m => ServerStore.Text(m, "ID") == scheduleId || ServerStore.Text(m, "Text")?.Split('|')[0] == routeCode);
        }

        /// <summary>
        /// A schedule the device made is kept under the device's record id, so the next download
        /// updates the device's own copy rather than adding a second one.
        /// </summary>
        private static string AddSchedule(ServerStore store, Caller caller, string route, string description, string serviceType, string vehicleType,
                                          string enter, string exit, string plate, string active, string entered, string recordUid)
        {
            var text = string.Join("|", route, description, serviceType ?? "0", vehicleType ?? "0", enter ?? DateTime.Now.ToString("s"), exit ?? "", "", plate ?? "", active, "", entered ?? "", caller.UserName);
            AddMessage(store, caller, ScheduleType, caller.UserID, text, null, "", recordUid);
            return $"schedule {route} added";
        }

        private static JsonObject ReadParameters(string text)
        {
            try
            {
                return string.IsNullOrEmpty(text) ? new JsonObject() : JsonNode.Parse(text, ServerStore.NodeOptions) as JsonObject ?? new JsonObject();
            }
            catch (JsonException)
            {
                return new JsonObject();
            }
        }

        private static string Value(JsonObject parameters, string name)
        {
            var value = ServerStore.Text(parameters, name);
            return string.IsNullOrEmpty(value) || value == "null" ? null : value;
        }
    }
}
