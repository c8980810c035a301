/*
 * Three process-wide gates for logs, activity and MOs, each letting one holder in at a time;
 * unlike lock, SemaphoreSlim can be awaited across async calls.
 */
using System.Threading;

namespace PelviDor.Mobile.Libraries.Logging
{
    internal static class SQLiteLock
    {
        public static SemaphoreSlim LogsSemaphore { get; private set; }
        public static SemaphoreSlim ActivitySemaphore { get; private set; }
        public static SemaphoreSlim MOsLogSemaphore { get; private set; }

        static SQLiteLock()
        {
            LogsSemaphore = new SemaphoreSlim(1, 1);
            ActivitySemaphore = new SemaphoreSlim(1, 1);
            MOsLogSemaphore = new SemaphoreSlim(1, 1);
        }
    }
}
