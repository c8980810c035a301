/*
 * Handle returned on registration. It holds the subscription's id, which UnregisterDataClean uses
 * to remove it, and the same contexts list instance the subscription holds, not a copy.
 */
using System;
using System.Collections.Generic;

namespace JalvaNex.Libraries.Utilities.DataCleaner.Core
{
    public class DataCleanerSubscriptionToken
    {
        public List<string> Contexts => _contexts;

        public Guid Id => _id;

        private readonly List<string> _contexts;
        private readonly Guid _id;

        public DataCleanerSubscriptionToken(List<string> contexts, Guid id)
        {
            _contexts = contexts;
            _id = id;
        }
    }
}
