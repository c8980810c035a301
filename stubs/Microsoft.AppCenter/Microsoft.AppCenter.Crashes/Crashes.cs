// Stand-in for App Center Crashes written for this project: errors go to the trace output,
// since no App Center service can be reached here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// Enabled once AppCenter.Start has been called with this service.
        /// </summary>
        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(AppCenter.IsStarted(typeof(Crashes)));
        }

        /// <summary>
        /// Ignored while the service is not started, as the SDK does.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Crashes)))
            {
                return;
            }

            var details = properties == null
                ? ""
                : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            Trace.WriteLine($"Crashes: user {AppCenter.UserId}: {exception}{details}");
        }
    }
}
