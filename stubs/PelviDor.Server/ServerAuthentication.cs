// Stand-in for the company's server written for this project: checks the Basic credentials that
// RemoteStoreBase sends, "user:password:application:device" in base 64, against the server's users.
using System;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace PelviDor.Server
{
    public sealed class Caller
    {
        public JsonObject User { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FranchiseID { get; set; }
        public string UserID { get; set; }
        public string DeviceID { get; set; }
    }

    public static class ServerAuthentication
    {
        private const string CallerKey = "Caller";

        public static bool IsVersionedPath(PathString path)
        {
            var segments = (path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            return segments.Length > 1 && segments[0].Length == 3 && segments[0].All(char.IsDigit);
        }

        public static Caller GetCaller(this HttpContext context) => (Caller)context.Items[CallerKey];

        /// <summary>
        /// Unknown user or wrong password answers 401, a blocked user 403.
        /// </summary>
        public static bool Authenticate(HttpContext context, ServerStore store)
        {
            var caller = ReadCaller(context.Request.Headers.Authorization.ToString());
            lock (store.Lock)
            {
                caller.User = caller.UserName == null ? null : store.FindUser(caller.UserName);
                if (caller.User == null || ServerStore.Text(caller.User, "Password") != caller.Password)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return false;
                }
                if (caller.User["Blocked"]?.GetValue<bool>() == true)
                {
                    context.Response.StatusCode = StatusCodes.Status403Forbidden;
                    return false;
                }
                caller.FranchiseID = ServerStore.Text(caller.User, "FranchiseID");
                caller.UserID = ServerStore.Text(caller.User, "UserID");
            }
            context.Items[CallerKey] = caller;
            return true;
        }

        private static Caller ReadCaller(string header)
        {
            var caller = new Caller();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return caller;
            }
            string text;
            try
            {
                text = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return caller;
            }
            // The user comes first, then the password, the application and the device last; a
            // password holding ':' keeps the parts between.
            var parts = text.Split(':');
            if (parts.Length < 4)
            {
                return caller;
            }
            caller.UserName = parts[0];
            caller.Password = string.Join(":", parts.Skip(1).Take(parts.Length - 3));
            caller.DeviceID = parts[parts.Length - 1];
            return caller;
        }
    }
}
