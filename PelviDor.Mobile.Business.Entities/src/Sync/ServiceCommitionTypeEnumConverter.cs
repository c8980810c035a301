/*
 * Turns a raw synced value into a ServiceCommitionTypeEnum member by matching its trimmed text
 * against the enum's attribute codes. Any value that cannot be matched falls back to None.
 */
#region Usings
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    public class ServiceCommitionTypeEnumConverter : ISyncTypeConverter
    {
        /// <summary>
        /// Built once for each converter instance and only read afterwards by Parse.
        /// </summary>
        private readonly Dictionary<string, System.Enum> _listOfValues = EnumExtensions.GetAttributeCodeKeyDictionary(ServiceCommitionTypeEnum.None);

        public ServiceCommitionTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            if (value == null)
            {
                return ServiceCommitionTypeEnum.None;
            }
            var code = value.ToString().Trim();
            // Empty, whitespace-only and unknown codes return None instead of throwing. For
            // example, " " trims to "" and yields None.
            return string.IsNullOrEmpty(code) || !_listOfValues.ContainsKey(code)
                            ? ServiceCommitionTypeEnum.None
                            : _listOfValues[code];
        }
    }
}
