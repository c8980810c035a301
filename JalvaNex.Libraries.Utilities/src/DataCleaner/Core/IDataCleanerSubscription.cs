using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Libraries.Utilities.DataCleaner.Core
{
    /// <summary>
    /// One cleanable registration, identified by Id and bound to its contexts.
    /// </summary>
    public interface IDataCleanerSubscription
    {
        Guid Id { get; }

        List<string> Contexts { get; }

        bool IsAlive { get; }


        /// <summary>
        /// Execute where the service is still alive
        /// </summary>
        Task<bool> InvokeAsync(string context);
    }
}
