/*
 * Extension methods on ICollection, IList and IDictionary that treat a null collection as nothing
 * to do: changes are skipped, and queries give false or -1. Otherwise they call the collection's
 * own Add, Remove, Clear, IndexOf or indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    /// <summary>
    /// Changes to lists and collections that do nothing on a null collection.
    /// </summary>
    public static class CollectionsExtensions
    {
        public static void SafeClear<T>(this ICollection<T> source)
        {
            source?.Clear();
        }

        /// <summary>
        /// Adds the items one by one, so observable collections notify each of them.
        /// </summary>
        public static void SafeAddRange<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            if (source == null || items == null)
            {
                return;
            }

            // ToList reads every item before the first Add, so items may be a query over source
            // itself without changing the collection while enumerating it.
            foreach (var item in items.ToList())
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// Adds the item only when the collection does not hold it yet.
        /// </summary>
        public static void SafeAddMissing<T>(this ICollection<T> source, T item)
        {
            if (source != null && !source.Contains(item))
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// A null source needs no check here, since the single-item overload skips each item when
        /// source is null.
        /// </summary>
        public static void SafeAddMissing<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items.ToList())
            {
                source.SafeAddMissing(item);
            }
        }

        public static bool SafeRemove<T>(this ICollection<T> source, T item)
        {
            return source != null && source.Remove(item);
        }

        /// <summary>
        /// Removes every item that matches; true when any was removed.
        /// </summary>
        public static bool SafeRemoveAll<T>(this ICollection<T> source, Func<T, bool> predicate)
        {
            if (source == null)
            {
                return false;
            }

            // Matches are copied out first so that removing them does not disturb the enumeration
            // of source; two equal matching items are both removed.
            var toRemove = source.Where(predicate).ToList();
            foreach (var item in toRemove)
            {
                source.Remove(item);
            }

            return toRemove.Count > 0;
        }

        public static void SafeRemoveLast<T>(this IList<T> source)
        {
            if (source != null && source.Count > 0)
            {
                source.RemoveAt(source.Count - 1);
            }
        }

        public static int SafeIndexOf<T>(this IList<T> source, T item)
        {
            // A null list gives -1, the same as an item that is not found.
            return source == null ? -1 : source.IndexOf(item);
        }

        public static void SafeAddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue value)
        {
            if (source == null)
            {
                return;
            }

            // The indexer adds a missing key and overwrites the value of an existing one.
            source[key] = value;
        }

        public static bool SafeRemoveIfExists<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
        {
            // Returns false for a missing key instead of calling Remove.
            return source != null && source.ContainsKey(key) && source.Remove(key);
        }
    }
}
