/*
 * Identifies a task by its string id together with a message type value.
 */
using PelviDor.Mobile.Business.Entities.Messaging;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class TaskChangeStateParameters
    {
        public string TaskId { get; set; }

        public MessageTypeEnum Type { get; set; }
    }
}
