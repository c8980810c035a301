/*
 * Turns a raw synced value into a ServiceManagementTypeEnum member by looking up its trimmed text
 * among the enum's attribute codes. Anything that cannot be matched becomes None.
 */
#region Usings
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    public class ServiceManagementTypeEnumConverter : ISyncTypeConverter
    {
        /// <summary>
        /// Filled once per converter instance; Parse only reads it.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(ServiceManagementTypeEnum.None);

        public ServiceManagementTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                return ServiceManagementTypeEnum.None;
            }
            // Non-string inputs are compared by their ToString text, so a number 3 is looked up as
            // "3".
            var code = value.ToString().Trim();
            // Returns None for empty or unmatched codes, so a value missing from the dictionary
            // never throws.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? ServiceManagementTypeEnum.None
                            : _listOfValues[code];
        }
    }
}
