/*
 * Turns a synced value into a LastChangeSourceEnum by looking up its trimmed text in a dictionary
 * of codes. The dictionary is built once for each parser instance.
 */
#region Usings
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Maps sync text codes to LastChangeSourceEnum values; null, blank or unlisted codes fall back to
    /// LastChangeSourceEnum.Franchise.
    /// </summary>
    public class LastChangeSourceEnumParser : ISyncTypeConverter
    {
        /// <summary>
        /// Keys are the attribute codes GetAttributeCodeKeyDictionary gives for
        /// LastChangeSourceEnum. The field is read-only after construction.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(LastChangeSourceEnum.Franchise);

        public LastChangeSourceEnumParser()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                return LastChangeSourceEnum.Franchise;
            }
            // The text comes from ToString and is then trimmed, so a code with surrounding spaces
            // still finds its entry.
            var code = value.ToString().Trim();
            // Whitespace-only input trims to "" and gets the fallback, the same as an unknown
            // code. Otherwise the dictionary's member is returned as object.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? LastChangeSourceEnum.Franchise
                            : _listOfValues[code];
        }
    }
}
