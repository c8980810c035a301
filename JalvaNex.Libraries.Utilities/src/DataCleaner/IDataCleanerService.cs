/*
 * Registers cleanable objects under one or more contexts, returns a token used to unregister them,
 * and runs cleaning for given contexts asynchronously.
 */
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.DataCleaner.Core;

namespace JalvaNex.Libraries.Utilities.DataCleaner
{
    public interface IDataCleanerService
    {
        DataCleanerSubscriptionToken RegisterForDataClean(ICleanable cleanableObject, params string[] contexts);
        void UnregisterDataClean(DataCleanerSubscriptionToken token);

        Task DataCleanAsync(params string[] contexts);
    }
}
