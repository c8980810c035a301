/*
 * Carries only a message type, which defaults to the enum's zero value.
 */
using PelviDor.Mobile.Business.Entities.Messaging;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class TaskNewParameters
    {
        public MessageTypeEnum Type { get; set; }
    }
}
