/*
 * Extracts name=value pairs from a URI's original string with a regex and yields them lazily,
 * without decoding.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace JalvaNex.Libraries.Utilities.Extensions
{
    public static class UriExtensions
    {
        /// <summary>
        /// A pair with an empty name or value does not match and is skipped; for example,
        /// "?a=&amp;b=2" yields only (b, 2).
        /// </summary>
        private static readonly Regex QueryStringRegex = new Regex(@"[\?&](?<name>[^&=]+)=(?<value>[^&=]+)");

        public static IEnumerable<KeyValuePair<string, string>> ParseQueryString(this Uri source)
        {
            // Because of yield, this check runs only when enumeration starts, not at the call.
            if (source == null) throw new ArgumentException("uri");

            var matches = QueryStringRegex.Matches(source.OriginalString);
            for (var i = 0; i < matches.Count; i++)
            {
                var match = matches[i];
                yield return new KeyValuePair<string, string>(match.Groups["name"].Value, match.Groups["value"].Value);
            }
        }
    }
}
