/*
 * Treats a missing nullable pair, or one whose Key fails string IsNullOrEmpty, as empty; the Value
 * is ignored.
 */
using System.Collections.Generic;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class KeyVaulePairExtensions
    {
        public static bool IsNullOrEmpty(this KeyValuePair<string, string>? source)
        {
            return !source.HasValue || source.Value.Key.IsNullOrEmpty();
        }
    }
}
