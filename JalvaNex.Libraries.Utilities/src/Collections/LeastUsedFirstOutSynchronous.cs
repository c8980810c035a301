/*
 * Caches values by key in memory, loading misses through the GetItemFromStore callback and
 * evicting the key accessed longest ago once the configured item count is reached. A dictionary
 * holds each value with an optional expiry time, while a key list records access order, oldest at
 * index 0. GetItem moves a hit to the end of that list and appends newly loaded keys. GetItem and
 * ToList both pass through the lock and ManualResetEvent pair, so only one of them works on the
 * dictionary and list at a time, and each sets the event again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace JalvaNex.Libraries.Utilities.Collections
{
    /// <summary>
    /// A thread-safe caching store that allows objects to be retrieved by a key.
    /// Keeps track of number of requests to re-use least requested items.
    /// Implementation is synchronous.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class LeastUsedFirstOutSynchronous<TKey, TValue>
    {
        /// <summary>
        /// Loader called on a cache miss or an expired entry; while it is unset, a miss returns
        /// default(TValue) and nothing is cached.
        /// </summary>
        public delegate TValue GetItemFromStoreDelegate(TKey itemId);
        public GetItemFromStoreDelegate GetItemFromStore { get; set; }

        private object _lock = new object();
        /// <summary>
        /// Starts signalled; callers wait on it and reset it inside _lock, so the wait and reset
        /// happen together and only one caller gets past until the finally block sets it again.
        /// </summary>
        ManualResetEvent resetEvent = new ManualResetEvent(true);

        /// <summary>
        /// Dictionary containing the list of items
        /// </summary>
        private Dictionary<TKey, CachedObject> _itemsDict;

        /// <summary>
        /// Keys in access order, least recently accessed first, kept in step with _itemsDict so
        /// index 0 is the next key to evict.
        /// </summary>
        private List<TKey> _items;
        private int _numberOfItems;
        /// <summary>
        /// When true, a null from the store is cached like any value; when false it is returned
        /// without being stored, so the next request calls the store again.
        /// </summary>
        private bool _keepNullValueKeys;
        /// <summary>
        /// When set, each new entry expires this long after it is loaded; expired entries are
        /// dropped on their next GetItem and skipped by ToList.
        /// </summary>
        private TimeSpan? _expiresAfter;

        public LeastUsedFirstOutSynchronous(int numberOfItems, bool keepNullValueKeys, TimeSpan? expiresAfter = null)
        {
            _itemsDict = new Dictionary<TKey, CachedObject>(_numberOfItems);
            _items = new List<TKey>(_numberOfItems);

            _numberOfItems = numberOfItems;
            _keepNullValueKeys = keepNullValueKeys;
            _expiresAfter = expiresAfter;
        }

        public TValue GetItem(TKey id)
        {
            lock (_lock)
            {
                resetEvent.WaitOne();
                resetEvent.Reset();
            }

            try
            {
                if (_itemsDict.ContainsKey(id))
                {
                    // Object found
                    var item = _itemsDict[id];
                    if (!item.ExpiresOn.HasValue)  // no expiry
                    {
                        // not expired
                        _items.Remove(id);
                        // Moving the key to the end marks it most recently used and postpones its
                        // eviction.
                        _items.Add(id);

                        return item.Object;
                    }
                    else if (item.ExpiresOn.HasValue && item.ExpiresOn > DateTime.UtcNow) 
                    {
                        // not expired
                        _items.Remove(id);
                        _items.Add(id);

                        return item.Object;
                    }
                    else // expired
                    {
                        // The expired entry leaves both collections and is then reloaded below as
                        // a miss.
                        _items.Remove(id);
                        _itemsDict.Remove(id);
                    }
                }

                // Object not found in cache, try to get from storage
                ItemAddingArgs itemAddingArgs = new ItemAddingArgs() { itemKey = id };

                if (GetItemFromStore != null)
                {
                    TValue result;
                    try
                    {
                        result = GetItemFromStore(id);
                    }
                    catch (Exception ex)
                    {
                        // Wraps loader failures with the key and the value type name; the finally
                        // block still sets the event.
                        throw new Exception($"Error retrieving item with id '{id}' ({typeof(TValue).Name})", ex);
                    }

                    if (result == null && !_keepNullValueKeys)
                    {
                        // Don't do anything here, let the memory be recovered
                        return default(TValue);
                    }

                    // Remove the first item if we don't have enough space
                    if (_itemsDict.Count() == _numberOfItems)
                    {
                        // With a capacity of 2 and access order [B, A], loading C evicts B and
                        // leaves [A, C].
                        _itemsDict.Remove(_items[0]);
                        _items.RemoveAt(0);
                    }

                    _items.Add(id);

                    var itemTobeAdded = new CachedObject() { Object = result };
                    if (_expiresAfter.HasValue)
                    {
                        // Stored in UTC so it can be compared with DateTime.UtcNow in GetItem and
                        // ToList.
                        itemTobeAdded.ExpiresOn = DateTime.UtcNow.Add(_expiresAfter.Value);
                    }

                    _itemsDict.Add(id, itemTobeAdded);

                    return itemTobeAdded.Object;
                }

                // Return default(TValue)
                return default(TValue);
            }
            finally
            {
                resetEvent.Set();
            }
        }

        public List<TValue> ToList()
        {
            lock (_lock)
            {
                resetEvent.WaitOne();
                resetEvent.Reset();
            }

            try
            {
                if (_expiresAfter.HasValue)
                {
                    var now = DateTime.UtcNow;
                    // Expired entries are left out here but not removed, and access order is not
                    // changed.
                    return _itemsDict.Values.Where(w => w.ExpiresOn > now).Select(e => e.Object).ToList();
                }

                return _itemsDict.Values.Select(e => e.Object).ToList();
            }
            finally
            {
                resetEvent.Set();
            }
        }

        public int Count
        {
            get
            {
                return _itemsDict.Count;
            }
        }

        public class ItemAddingArgs : EventArgs
        {
            public TKey itemKey;
        }

        private class CachedObject
        {
            /// <summary>
            /// Null when no expiry was configured, so the entry never expires.
            /// </summary>
            public DateTime? ExpiresOn { get; set; }
            public TValue Object { get; set; }
        }
    }
}
