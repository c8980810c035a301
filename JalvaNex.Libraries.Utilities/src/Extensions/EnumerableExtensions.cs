/*
 * Extension methods that treat a null sequence as an empty one, so a caller never needs a null
 * check before querying. Each method tests for null once and otherwise calls the matching LINQ
 * operator. The results follow LINQ's own rules for empty sequences: Any is false, All is true and
 * FirstOrDefault is default(T).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    /// <summary>
    /// LINQ-like helpers that take a null sequence as an empty one instead of throwing.
    /// </summary>
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any stops at the first element, so a long or lazy sequence is not enumerated in
            // full.
            return source == null || !source.Any();
        }

        public static int SafeCount<T>(this IEnumerable<T> source)
        {
            return source == null ? 0 : source.Count();
        }

        public static int SafeCount(this System.Collections.IEnumerable source)
        {
            // Cast<object> counts every item of a non-generic sequence, nulls included.
            return source == null ? 0 : source.Cast<object>().Count();
        }

        public static bool SafeAny<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        public static bool SafeAny<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source != null && source.Any(predicate);
        }

        public static bool SafeAll<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            // A null source gives true, matching All on an empty sequence.
            return source == null || source.All(predicate);
        }

        public static bool SafeContains<T>(this IEnumerable<T> source, T item)
        {
            return source != null && source.Contains(item);
        }

        public static T SafeFirstOrDefault<T>(this IEnumerable<T> source)
        {
            // A null source and a sequence whose first item is default(T) give the same result,
            // e.g. 0 for int.
            return source == null ? default(T) : source.FirstOrDefault();
        }

        public static T SafeFirstOrDefault<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source == null ? default(T) : source.FirstOrDefault(predicate);
        }

        public static T SafeLastOrDefault<T>(this IEnumerable<T> source)
        {
            return source == null ? default(T) : source.LastOrDefault();
        }

        public static IEnumerable<T> SafeWhere<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            // The predicate runs lazily, only when the result is enumerated.
            return source == null ? Enumerable.Empty<T>() : source.Where(predicate);
        }

        public static IEnumerable<TResult> SafeSelect<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            return source == null ? Enumerable.Empty<TResult>() : source.Select(selector);
        }

        /// <summary>
        /// Runs the action on every item at once and returns the same items, so calls can be
        /// chained.
        /// </summary>
        public static IEnumerable<T> SafeForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                return Enumerable.Empty<T>();
            }

            // ToList enumerates once into a snapshot, so the action may change a source collection
            // without breaking the loop.
            foreach (var item in source.ToList())
            {
                action(item);
            }

            // The original source is returned, not the snapshot, so a lazy source is evaluated
            // again when the caller enumerates the result.
            return source;
        }
    }
}
