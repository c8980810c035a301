/*
 * A one-way notification that carries a service number alongside its sender; the number is set
 * once in the constructor and is read-only afterwards.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking
{
    public class NotificationSelectServiceMessage : NotificationOneWayMessage
    {
        public string ServiceNumber { get; private set; }

        public NotificationSelectServiceMessage(object sender, string serviceNumber) : base(sender)
        {
            ServiceNumber = serviceNumber;
        }
    }
}
