/*
 * Base for the subscriptions kept by DataCleanerService. Each instance gets a new Guid as its id
 * and keeps the contexts list it is given. Subclasses decide liveness and how InvokeAsync reaches
 * the listener. CallAsync just runs the delegate, so its exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Libraries.Utilities.DataCleaner.Core.Sync
{
    /// <summary>Data cleaner subscription</summary>
    public abstract class DataCleanerSubscription : IDataCleanerSubscription
    {
        /// <summary>Gets subscription id</summary>
        public Guid Id
        {
            get;
        }

        /// <summary>Gets subscription contexts</summary>
        public List<string> Contexts
        {
            get;
        }

        public abstract bool IsAlive
        {
            get;
        }

        protected DataCleanerSubscription(List<string> contexts)
        {
            Contexts = contexts;
            Id = Guid.NewGuid();
        }

        public abstract Task<bool> InvokeAsync(string context);

        protected Task CallAsync(Func<Task> asyncAction)
        {
            return asyncAction.Invoke();
        }
    }
}
