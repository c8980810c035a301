/*
 * Turns a raw synced value into a ServiceStateTypeEnum member by looking up its trimmed text among
 * the enum's attribute codes. Unlike the sibling converters, it falls back to Unknow rather than
 * None.
 */
#region Usings
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    public class ServiceStateTypeEnumConverter : ISyncTypeConverter
    {
        /// <summary>
        /// Filled once per converter instance; Parse only reads it.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(ServiceStateTypeEnum.Unknow);

        public ServiceStateTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                return ServiceStateTypeEnum.Unknow;
            }
            var code = value.ToString().Trim();
            // Returns Unknow for empty or unmatched codes; for example, "" or an unlisted code
            // yields Unknow instead of throwing.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? ServiceStateTypeEnum.Unknow
                            : _listOfValues[code];
        }
    }
}
