/*
 * One-way notice of a submit outcome with a result and a message. The two-argument constructor
 * sets the message to an empty string, not null.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationSubmitMessage : NotificationOneWayMessage
    {
        public SubmitResultEnum Result { get; set; }

        public string Message { get; set; }

        public NotificationSubmitMessage(object sender, SubmitResultEnum result) : this(sender, result, "")
        {
        }

        public NotificationSubmitMessage(object sender, SubmitResultEnum result, string message) : base(sender)
        {
            Result = result;
            Message = message;
        }
    }
}
