/*
 * Keeps weak subscriptions of cleanable objects by id and tells them to clean data for named
 * contexts. RegisterForDataClean stores a subscription and returns a token, whose id
 * UnregisterDataClean removes. DataCleanAsync finds the subscriptions for each context and awaits
 * them one by one. Any failed call starts a purge that drops subscriptions whose listener has been
 * collected. Every read and write of the subscription dictionary happens under _lockObject, while
 * listener calls run outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.DataCleaner.Core;
using JalvaNex.Libraries.Utilities.DataCleaner.Core.Sync;
using JalvaNex.Libraries.Utilities.DataCleaner.Logger;
using JalvaNex.Libraries.Utilities.Extensions;

namespace JalvaNex.Libraries.Utilities.DataCleaner
{
    /// <summary>Data Cleaner Service </summary>
    public class DataCleanerService : IDataCleanerService
    {

        /// <summary>Gets logger service</summary>
        public IDataCleanerLogger DataCleanerLogger
        {
            get;
        }

        private readonly Dictionary<Guid, IDataCleanerSubscription> _subscriptions = new Dictionary<Guid, IDataCleanerSubscription>();
        /// <summary>
        /// Set while DoPurge runs, so SchedulePurge does not start a second purge.
        /// </summary>
        private bool _purgingDeadSubscriptions = false;
        private readonly object _lockObject = new object();

        public DataCleanerService(IDataCleanerLogger dataCleanerLogger = null)
        {
            DataCleanerLogger = dataCleanerLogger ?? new DataCleanerLogger();
        }

        /// <summary>Registers cleanable object</summary>
        /// <param name="cleanableObject">Cleanable object to register</param>
        /// <param name="contexts">Contexts for cleaning</param>
        /// <returns>Datacleaner subscription token</returns>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null or empty</exception>
        public DataCleanerSubscriptionToken RegisterForDataClean(ICleanable cleanableObject, params string[] contexts)
        {
            if (cleanableObject == null) throw new ArgumentNullException(nameof(cleanableObject));
            // Registering with no context throws, since such a subscription could never be matched
            // by DataCleanAsync.
            if (contexts.SafeCount() == 0) throw new ArgumentNullException(nameof(contexts));

            // The listener is held weakly, so it stays registered only while something else keeps
            // a reference to it.
            WeakDataCleanerSubscription subscription = new WeakDataCleanerSubscription(cleanableObject, contexts.ToList(), DataCleanerLogger);
            DataCleanerLogger.Trace("DataClean - Registering ICleanable object for context(s): " + string.Join(",", contexts));
            // This write is taken under _lockObject, like removal and lookup.
            lock (_lockObject)
            {
                _subscriptions.SafeAddOrUpdate(subscription.Id, subscription);
            }
            return new DataCleanerSubscriptionToken(subscription.Contexts, subscription.Id);
        }

        /// <summary>Unregisters data cleaning</summary>
        /// <param name="token">Token to unregister</param>
        public void UnregisterDataClean(DataCleanerSubscriptionToken token)
        {
            lock (_lockObject)
            {
                if (token != null)
                {
                    DataCleanerLogger.Trace($"DataClean - Unregistering token with id: {token.Id}");
                    _subscriptions.SafeRemoveIfExists(token.Id);
                }
            }
        }

        /// <summary>Cleans all subscribed objects for contexts</summary>
        /// <param name="contexts">Cleaning contexts</param>
        /// <returns>Task</returns>
        /// <exception cref="ArgumentNullException">Thrown when parameter is null or empty</exception>
        public async Task DataCleanAsync(params string[] contexts)
        {
            if (contexts.SafeCount() == 0) throw new ArgumentNullException(nameof(contexts));
            bool allSucceeded = true;
            foreach (string context in contexts)
            {
                // The list is a snapshot, so subscriptions added or removed while listeners run do
                // not affect this pass.
                IList<IDataCleanerSubscription> toNotify = GetSubscriptionsFor(context);

                if (toNotify == null || toNotify.Count() == 0)
                {
                    DataCleanerLogger.Trace("DataClean - Nothing registered for context " + context);
                    continue;
                }

                DataCleanerLogger.Trace($"DataClean - Found {toNotify.SafeCount()} subscription(s) to notify, for context {context}");
                foreach (IDataCleanerSubscription subscription in toNotify)
                {
                    // Listeners run one after another. A subscriber to both contexts in a call
                    // such as DataCleanAsync("a", "b") is invoked twice, once per context. The &=
                    // still evaluates every call, and a single false makes allSucceeded false.
                    allSucceeded &= await subscription.InvokeAsync(context);
                }
            }
            if (!allSucceeded)
            {
                DataCleanerLogger.Trace("DataClean - One or more listeners failed - purge scheduled");
                // The purge runs only after every context has been processed, and it removes dead
                // subscriptions only. A live listener whose call threw stays registered.
                SchedulePurge();
            }
        }

        private IList<IDataCleanerSubscription> GetSubscriptionsFor(string context)
        {
            lock (_lockObject)
            {
                return _subscriptions
                    .Values
                    .Where(s => s.Contexts.Contains(context))
                    .ToArray();
            }
        }

        private void SchedulePurge()
        {
            // The purge runs at once on the calling thread, not later.
            if (_purgingDeadSubscriptions) return;
            DoPurge();
        }

        private void DoPurge()
        {
            try
            {
                _purgingDeadSubscriptions = true;
                lock (_lockObject)
                {
                    // Dead subscriptions are copied to an array first, because removing from the
                    // dictionary while enumerating its Values would throw.
                    IDataCleanerSubscription[] deadSubscriptions = _subscriptions
                        .Values
                        .Where(s => !s.IsAlive)
                        .ToArray();

                    DataCleanerLogger.Trace($"DataClean - Found {deadSubscriptions.SafeCount()} dead subscription(s) ready to purge.");

                    foreach (IDataCleanerSubscription deadSubscription in deadSubscriptions)
                        _subscriptions.SafeRemoveIfExists(deadSubscription.Id);
                }
            }
            catch (Exception ex)
            {
                // Purge errors are logged, not rethrown, so DataCleanAsync still completes.
                DataCleanerLogger.Error(ex.GetFullDescriptionWithStackTrace());
            }
            finally
            {
                _purgingDeadSubscriptions = false;
            }
        }
    }
}
