// Stand-in for App Center Distribute written for this project: no release server can be
// reached here, so every check answers that no release is available.
using System.Diagnostics;
using System.Threading.Tasks;

namespace Microsoft.AppCenter.Distribute
{
    /// <summary>
    /// Returns true when the app shows its own update dialog.
    /// </summary>
    public delegate bool ReleaseAvailableCallback(ReleaseDetails releaseDetails);

    public delegate void NoReleaseAvailableCallback();

    public static class Distribute
    {
        private static readonly object _lock = new object();

        private static bool _enabled = true;

        private static bool _enabledForDebuggableBuild;

        public static ReleaseAvailableCallback ReleaseAvailable { get; set; }

        public static NoReleaseAvailableCallback NoReleaseAvailable { get; set; }

        public static Task SetEnabledAsync(bool enabled)
        {
            lock (_lock)
            {
                _enabled = enabled;
            }

            return Task.CompletedTask;
        }

        public static void SetEnabledForDebuggableBuild(bool enabled)
        {
            lock (_lock)
            {
                _enabledForDebuggableBuild = enabled;
            }
        }

        /// <summary>
        /// With Distribute started and enabled, answers through NoReleaseAvailable, since no
        /// release is ever offered here.
        /// </summary>
        public static void CheckForUpdate()
        {
            bool enabled;
            lock (_lock)
            {
                enabled = _enabled && AppCenter.IsStarted(typeof(Distribute));
            }

            if (enabled)
            {
                NoReleaseAvailable?.Invoke();
            }
        }

        /// <summary>
        /// No release is ever offered here, so there is no pending update to act on.
        /// </summary>
        public static void NotifyUpdateAction(UpdateAction updateAction)
        {
            Trace.WriteLine($"Distribute: {updateAction} with no release pending");
        }
    }
}
