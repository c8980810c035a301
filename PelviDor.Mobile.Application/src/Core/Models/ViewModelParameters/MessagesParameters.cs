/*
 * Carries one message type value, which defaults to the enum's zero value.
 */
using PelviDor.Mobile.Business.Entities.Messaging;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class MessagesParameters
    {
        public MessageTypeEnum MessageType { get; set; }
    }
}
