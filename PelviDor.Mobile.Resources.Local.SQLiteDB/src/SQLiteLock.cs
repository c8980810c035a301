/*
 * Shares one process-wide SemaphoreSlim allowing a single holder at a time, created once by the
 * static constructor.
 */
using System.Threading;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    internal static class SQLiteLock
    {
        public static SemaphoreSlim Semaphore { get; private set; }

        static SQLiteLock()
        {
            Semaphore = new SemaphoreSlim(1, 1);
        }
    }
}
