/*
 * Checks that LeastUsedFirstOut loads missing keys through GetItemFromStoreAsync and evicts the
 * least recently used key at capacity. A null result is cached only when the second constructor
 * argument is true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Collections;
using Xunit;

namespace Libraries.Tests.Utilities
{
    public class LeastUsedFirstOutTests
    {
        [Fact]
        public async Task EvictsTheLeastRecentlyUsedKey()
        {
            var loads = new List<int>();
            var cache = new LeastUsedFirstOut<int, string>(2, false) { GetItemFromStoreAsync = id => { loads.Add(id); return Task.FromResult("v" + id); } };

            await cache.GetItemAsync(1);
            await cache.GetItemAsync(2);
            await cache.GetItemAsync(1);
            await cache.GetItemAsync(3);
            await cache.GetItemAsync(1);
            await cache.GetItemAsync(2);

            // Capacity is 2. Reading 1 again made it recent, so loading 3 evicts 2, and reading 2
            // afterwards reloads it: loads 1, 2, 3, 2.
            Assert.Equal(new[] { 1, 2, 3, 2 }, loads);
        }

        [Fact]
        public async Task NullIsCachedOnlyWhenAsked()
        {
            var loads = 0;
            var dropping = new LeastUsedFirstOut<int, string>(2, false) { GetItemFromStoreAsync = id => { loads++; return Task.FromResult<string>(null); } };
            await dropping.GetItemAsync(1);
            await dropping.GetItemAsync(1);
            // Without null caching, each read goes back to the store.
            Assert.Equal(2, loads);

            loads = 0;
            var keeping = new LeastUsedFirstOut<int, string>(2, true) { GetItemFromStoreAsync = id => { loads++; return Task.FromResult<string>(null); } };
            await keeping.GetItemAsync(1);
            await keeping.GetItemAsync(1);
            Assert.Equal(1, loads);
        }
    }
}
