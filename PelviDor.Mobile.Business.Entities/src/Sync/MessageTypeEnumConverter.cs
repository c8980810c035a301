#region Usings
using System;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Libraries.Utilities.Sync;
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Maps the message type of a downloaded message, given as the member's number or name, to
    /// MessageTypeEnum; null, blank or unknown types become Unknown.
    /// </summary>
    public class MessageTypeEnumConverter : ISyncTypeConverter
    {
        public MessageTypeEnumConverter()
        {
        }

        public object Parse(object value)
        {
            var text = value?.ToString().Trim();
            return !string.IsNullOrEmpty(text) && Enum.TryParse(text, true, out MessageTypeEnum type)
                            ? type
                            : MessageTypeEnum.Unknown;
        }
    }
}
