/*
 * Turns a synced value into a ServiceTypeEnum by looking up its trimmed text among the enum's
 * attribute codes.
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
    /// Maps sync text codes to ServiceTypeEnum values; null, blank or unlisted codes fall back to
    /// default(ServiceTypeEnum).
    /// </summary>
    public class ServiceTypeEnumConverter : ISyncTypeConverter
    {
        /// <summary>
        /// default(ServiceTypeEnum) is the enum's zero value, and only the enum type matters for
        /// building the code dictionary.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(default(ServiceTypeEnum));

        public ServiceTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                // The zero value is returned even when no member of the enum is defined as 0.
                return default(ServiceTypeEnum);
            }
            // Leading and trailing spaces are dropped, so " X " and "X" find the same entry.
            var code = value.ToString().Trim();
            // The value is returned from the dictionary only when the trimmed code is present.
            // Blank or unlisted codes give the zero value.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? default(ServiceTypeEnum)
                            : _listOfValues[code];
        }
    }
}
