/*
 * Wraps a received SmsMessage in a one-way notification message, passing the sender object on to
 * the base class.
 */
namespace JalvaNex.Plugins.Sms.Core
{
    using Plugins.Notification.Messages.Base;

    public class NotificationSmsReceivedMessage : NotificationOneWayMessage
    {
        public SmsMessage Message { get; private set; }
        public NotificationSmsReceivedMessage(object sender, SmsMessage msg) : base(sender)
        {
            Message = msg;
        }
    }
}
