/*
 * Turns a raw synced value into a ServiceReimbursementTypeEnum member by looking up its trimmed
 * text among the enum's attribute codes. Anything that cannot be matched becomes None.
 */
#region Usings
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    public class ServiceReimbursementTypeEnumConverter : ISyncTypeConverter
    {
        /// <summary>
        /// Filled once per converter instance; Parse only reads it.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(ServiceReimbursementTypeEnum.None);

        public ServiceReimbursementTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                return ServiceReimbursementTypeEnum.None;
            }
            // Trimming lets padded input such as " X " match the same key as "X".
            var code = value.ToString().Trim();
            // Returns None for empty or unmatched codes, so a value missing from the dictionary
            // never throws.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? ServiceReimbursementTypeEnum.None
                            : _listOfValues[code];
        }
    }
}
