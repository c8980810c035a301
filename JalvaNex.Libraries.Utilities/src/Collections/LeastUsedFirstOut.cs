using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace JalvaNex.Libraries.Utilities.Collections
{
    /// <summary>
    /// Implements an LUFO collection (Least Used First Out)
    /// </summary>
    /// <typeparam name="TKey">Type used for the id/key.</typeparam>
    /// <typeparam name="TValue">Type used for the result type.</typeparam>
    public class LeastUsedFirstOut<TKey, TValue>
    {
        /// <summary>
        /// Keys in usage order: index 0 is least recently used, the end is most recent.
        /// </summary>
        private List<TKey> _items;
        private Dictionary<TKey, CachedObject> _itemsDict;
        private readonly int _numberOfItems;
        private readonly bool _keepNullValueKeys;
        private TimeSpan? _expiresAfter;

        /// <summary>
        /// Argument for Adding item event
        /// </summary>
        public class ItemAddingArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the new item key
            /// </summary>
            public TKey itemKey;
        }

        /// <summary>
        /// Delegate to get value from uncached item (if exists)
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public delegate Task<TValue> GetItemFromStoreAsyncDelegate(TKey itemId);

        /// <summary>
        /// Gets or sets the delegate to get value from uncached item (if exists)
        /// </summary>
        public GetItemFromStoreAsyncDelegate GetItemFromStoreAsync { get; set; }

        /// <summary>
        /// Lufo item
        /// </summary>
        private class CachedObject
        {
            public DateTime? ExpiresOn { get; set; }

            public TValue Object { get; set; }
        }

        /// <summary>
        /// Serializes all access to _items and _itemsDict across async callers, including the store
        /// call.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public LeastUsedFirstOut(int numberOfItems, bool keepNullValueKeys, TimeSpan? expiresAfter = null)
        {
            // Capacity comes from _numberOfItems before it is assigned, so it is zero here; this
            // only affects the initial allocation.
            _itemsDict = new Dictionary<TKey, CachedObject>(_numberOfItems);
            _items = new List<TKey>(_numberOfItems);
            _numberOfItems = numberOfItems;
            _keepNullValueKeys = keepNullValueKeys;
            _expiresAfter = expiresAfter;
        }

        /// <summary>
        /// Gets cached item or defines, set as last used and returns
        /// </summary>
        /// <param name="id">item id</param>
        /// <returns>Value</returns>
        public async Task<TValue> GetItemAsync(TKey id)
        {
            try
            {
                await _semaphore.WaitAsync();

                // A hit moves the key to the end of _items so it becomes most recently used.
                if (_itemsDict.ContainsKey(id))
                {
                    CachedObject cachedObject = _itemsDict[id];

                    if (!cachedObject.ExpiresOn.HasValue)
                    {
                        _items.Remove(id);
                        _items.Add(id);

                        return cachedObject.Object;
                    }
                    if (cachedObject.ExpiresOn.HasValue && cachedObject.ExpiresOn > DateTime.UtcNow)
                    {
                        _items.Remove(id);
                        _items.Add(id);
                        return cachedObject.Object;
                    }
                    //Cached object is expired
                    _items.Remove(id);
                    _itemsDict.Remove(id);
                }

                // Built but never raised or returned.
                ItemAddingArgs e = new ItemAddingArgs();
                e.itemKey = id;

                if (GetItemFromStoreAsync != null)
                {
                    TValue result;
                    try
                    {
                        // The store call runs while the semaphore is held, so concurrent requests
                        // wait, even for other keys.
                        result = await GetItemFromStoreAsync(id);
                    }
                    catch (Exception ex)
                    {
                        // Wraps store failures with the key and value type; nothing is cached for
                        // that key.
                        throw new Exception($"Error retrieving item with id '{id}' ({typeof(TValue).Name})", ex);
                    }

                    // With keepNullValueKeys false, null results are returned but not cached, so
                    // the store is asked again next time.
                    if (result == null && !_keepNullValueKeys) return default(TValue);

                    // Evicts exactly one entry when full; e.g. with capacity 3 holding A,B,C,
                    // loading D removes A. A capacity of 0 would index an empty list and throw.
                    if (_itemsDict.Count() == _numberOfItems) //It forgets the least used item
                    {
                        _itemsDict.Remove(_items[0]);
                        _items.RemoveAt(0);
                    }

                    _items.Add(id);

                    CachedObject cachedObject = new CachedObject { Object = result };
                    if (_expiresAfter.HasValue)
                    {
                        // Expiry is fixed at load time; hits do not extend it, e.g. a 5-minute
                        // lifetime loaded at 10:00 expires at 10:05 however often it is read.
                        cachedObject.ExpiresOn = DateTime.UtcNow.Add(_expiresAfter.Value);
                    }
                    _itemsDict.Add(id, cachedObject);

                    return cachedObject.Object;
                }

                // Without a store delegate, a miss returns default and caches nothing.
                return default(TValue);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Clears cache
        /// </summary>
        /// <returns>Task</returns>
        public async Task ClearAsync()
        {
            try
            {
                // Waiting is inside try, so a failed wait would still release; Release happens in
                // every path.
                await _semaphore.WaitAsync();
                _itemsDict.Clear();
                _items.Clear();
            }
            finally
            {
                _semaphore.Release();
            }

        }

        /// <summary>
        /// Convert collection to list of items
        /// </summary>
        /// <returns>List of items in cache</returns>
        public List<TValue> ToList()
        {
            _semaphore.Wait();
            try
            {
                // Filters out expired entries that are still stored until their next lookup.
                if (_expiresAfter.HasValue)
                {
                    DateTime now = DateTime.UtcNow;
                    return _itemsDict.Values.Where(w => w.ExpiresOn > now).Select(e => e.Object).ToList();
                }
                else
                    return _itemsDict.Values.Select(e => e.Object).ToList();
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>Gets cached item count</summary>
        public int Count => _itemsDict.Count;
    }
}
