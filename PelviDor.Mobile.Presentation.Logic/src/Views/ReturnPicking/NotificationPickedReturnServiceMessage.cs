/*
 * Carries nothing beyond its sender; published whenever a return's associated-service picked flag
 * changes.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking
{
    public class NotificationPickedReturnServiceMessage : NotificationOneWayMessage
    {
        public NotificationPickedReturnServiceMessage(object sender) : base(sender) { }
    }
}
