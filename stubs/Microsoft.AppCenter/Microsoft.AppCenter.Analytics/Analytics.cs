// Stand-in for App Center Analytics written for this project: events go to the trace output,
// since no App Center service can be reached here.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Enabled once AppCenter.Start has been called with this service.
        /// </summary>
        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(AppCenter.IsStarted(typeof(Analytics)));
        }

        /// <summary>
        /// Ignored while the service is not started, as the SDK does.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
            {
                return;
            }

            var details = properties == null
                ? ""
                : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Trace.WriteLine($"Analytics: user {AppCenter.UserId}: {name}{details}");
        }
    }
}
