/*
 * Treats a null tuple, or one whose Item1 fails string IsNullOrEmpty, as empty; Item2 is ignored.
 */
using System;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class TupleExtensions
    {
        public static bool IsNullOrEmpty<T>(this Tuple<string, T> source)
        {
            return (source == null) || source.Item1.IsNullOrEmpty();
        }
    }

}
