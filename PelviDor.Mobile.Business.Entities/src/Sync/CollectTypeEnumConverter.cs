/*
 * Turns a synced value into a CollectTypeEnum through a code-to-member dictionary built once for
 * each converter instance. The value's text is trimmed before the lookup, so padded codes still
 * match.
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
    /// Maps sync text codes to CollectTypeEnum values; null, blank or unlisted codes fall back to
    /// CollectTypeEnum.AlreadyPaid.
    /// </summary>
    public class CollectTypeEnumConverter : ISyncTypeConverter
    {
        /// <summary>
        /// Filled from the attribute codes that GetAttributeCodeKeyDictionary reads for
        /// CollectTypeEnum. Parse only reads it and never changes it.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(CollectTypeEnum.AlreadyPaid);

        public CollectTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                return CollectTypeEnum.AlreadyPaid;
            }
            // Any object is accepted and matched by its ToString text, so a padded code such as "
            // X " is looked up as "X".
            var code = value.ToString().Trim();
            // An empty code after trimming and a code missing from the dictionary both give the
            // fallback. A match returns the enum value stored in the dictionary, boxed as object.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? CollectTypeEnum.AlreadyPaid
                            : _listOfValues[code];
        }
    }
}
