// Stand-in for the App Center SDK written for this project: no App Center service can be
// reached here, so the SDK only keeps which services were started and for which user.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object _lock = new object();

        private static readonly HashSet<Type> _startedServices = new HashSet<Type>();

        private static string _userId;

        /// <summary>
        /// True once Start has been called.
        /// </summary>
        public static bool Configured { get; private set; }

        public static LogLevel LogLevel { get; set; }

        /// <summary>
        /// Starts the SDK with the app secret and the service classes (Analytics, Crashes,
        /// Distribute); only started services report themselves enabled.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (_lock)
            {
                Configured = true;
                foreach (var service in services)
                {
                    _startedServices.Add(service);
                }
            }

            Trace.WriteLine($"AppCenter: started {string.Join(", ", (IEnumerable<Type>)services)}");
        }

        public static void SetUserId(string userId)
        {
            lock (_lock)
            {
                _userId = userId;
            }
        }

        public static Task<bool> IsEnabledAsync()
        {
            return Task.FromResult(Configured);
        }

        /// <summary>
        /// Whether Start was called with the given service class.
        /// </summary>
        internal static bool IsStarted(Type service)
        {
            lock (_lock)
            {
                return _startedServices.Contains(service);
            }
        }

        internal static string UserId
        {
            get
            {
                lock (_lock)
                {
                    return _userId;
                }
            }
        }
    }
}
