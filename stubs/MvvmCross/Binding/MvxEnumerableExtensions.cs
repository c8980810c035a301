// Replacement for MvvmCross written for this project: helpers over non-generic sequences (item
// sources of lists).
using System.Collections;

namespace MvvmCross.Binding.Extensions
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items == null)
            {
                return 0;
            }

            if (items is ICollection collection)
            {
                return collection.Count;
            }

            var count = 0;
            var enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                count++;
            }

            return count;
        }

        /// <summary>
        /// The item at the position, null when there is none.
        /// </summary>
        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items == null || position < 0)
            {
                return null;
            }

            if (items is IList list)
            {
                return position < list.Count ? list[position] : null;
            }

            var enumerator = items.GetEnumerator();
            for (var i = 0; i <= position; i++)
            {
                if (!enumerator.MoveNext())
                {
                    return null;
                }
            }

            return enumerator.Current;
        }

        /// <summary>
        /// The position of the first item equal to the value, -1 when there is none.
        /// </summary>
        public static int GetPosition(this IEnumerable items, object item)
        {
            if (items == null)
            {
                return -1;
            }

            if (items is IList list)
            {
                return list.IndexOf(item);
            }

            var index = 0;
            foreach (var candidate in items)
            {
                if (Equals(candidate, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }
    }
}
