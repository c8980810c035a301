/*
 * Subscription that holds its listener through a WeakReference, so being registered does not keep
 * the listener from being collected. InvokeAsync returns true only when CleanDataAsync completes.
 * A collected target, a target that is not ICleanable, or an exception all return false, which
 * DataCleanerService takes as the cue to purge.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.DataCleaner.Logger;
using JalvaNex.Libraries.Utilities.Extensions;

namespace JalvaNex.Libraries.Utilities.DataCleaner.Core.Sync
{
    /// <summary>Weak data cleaner subscription</summary>
    public class WeakDataCleanerSubscription : DataCleanerSubscription
    {
        private readonly WeakReference _weakReference;

        public override bool IsAlive => _weakReference.IsAlive;

        protected IDataCleanerLogger DataCleanerLogger
        {
            get;
        }

        public override async Task<bool> InvokeAsync(string context)
        {
            try
            {
                if (!IsAlive) return false;

                object target = _weakReference.Target;

                // Target can be collected after the IsAlive check. A null Target fails the pattern
                // match and returns false.
                if (!(target is ICleanable cleanableObj)) return false; //unclean+able object detected - this case will propagate the puring of the dead subscriptions

                await CallAsync(() => cleanableObj.CleanDataAsync(context));

                return true;
            }
            catch (Exception ex)
            {
                DataCleanerLogger.Trace("WeakDataCleanerSubscription.InvokeAsync - " + ex.GetFullDescriptionWithStackTrace());
            }
            return false;
        }

        public WeakDataCleanerSubscription(ICleanable listener, List<string> contexts, IDataCleanerLogger dataCleanerLogger) :
            base(contexts)
        {
            _weakReference = new WeakReference(listener);
            // Without a logger, failures are traced to DataCleanerLogger, whose Trace is empty
            // unless overridden.
            DataCleanerLogger = dataCleanerLogger ?? new DataCleanerLogger();
        }
    }
}
