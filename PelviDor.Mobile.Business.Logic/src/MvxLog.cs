/*
 * Runs a delegate while a stopwatch measures it, then passes the message and stopwatch to a
 * private overload; it also exposes an MvvmCross logger for this layer. Each public overload stops
 * the watch in finally, so timing is handed on even when the delegate throws and the exception
 * still propagates, and the async overloads stop it only after the awaited task completes.
 */
using MvvmCross;
using MvvmCross.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic
{
    public static class MvxLog
    {
        /// <summary>
        /// Resolved from the MvvmCross container when the class is initialized, so an
        /// IMvxLogProvider must be registered before MvxLog is first used.
        /// </summary>
        internal static IMvxLog Instance { get; } = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("PelviDor.Business.Logic");

        public static T LogTime<T>(string message, Func<T> func)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                return func();
            }
            finally
            {
                sw.Stop();
                LogTime(message, sw);
            }
        }

        public static async Task LogTime(string message, Func<Task> func)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                await func();
            }
            finally
            {
                sw.Stop();
                LogTime(message, sw);
            }
        }

        public static async Task<T> LogTime<T>(string message, Func<Task<T>> func)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                return await func();
            }
            finally
            {
                sw.Stop();
                LogTime(message, sw);
            }
        }

        public static void LogTime(string message, Action action)
        {
            var sw = Stopwatch.StartNew();
            try
            {
                action();
            }
            finally
            {
                sw.Stop();
                LogTime(message, sw);
            }
        }

        private static void LogTime(string message, Stopwatch sw)
        {
        }
    }
}
