/*
 * Holds this library's MvvmCross logger and a plain, serializable copy of an exception and its
 * inner chain.
 */
using System;
using MvvmCross.Logging;
using MvvmCross;

namespace PelviDor.Mobile.Libraries.Logging
{
    internal static class PelviDorLoggingLog
    {
        /// <summary>
        /// Resolved when this class is first touched, so the log provider must already be
        /// registered in the IoC container.
        /// </summary>
        internal static IMvxLog Instance { get; } = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("PelviDorLogging");
    }    

    public class SerializableException
    {
        public string Type { get; set; }
        public string Description { get; set; }
        public string StackTrace { get; set; }
        public SerializableException InnerException { get; set; }
        public SerializableException(Exception ex)
        {
            this.Type = ex.GetType().Name;
            this.Description = ex.Message;
            this.StackTrace = ex.StackTrace;

            // Recursion copies the whole inner chain and stops at the first exception with no
            // inner one.
            if (ex.InnerException != null)
            {
                this.InnerException = new SerializableException(ex.InnerException);
            }
        }
    }
}
