/*
 * Carries a one-way cancel notice from a sender, and GotoMain tells receivers whether to go to the
 * main screen.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationCancelMessage : NotificationOneWayMessage
    {
        public bool GotoMain {get;private set;}

        public NotificationCancelMessage(object sender, bool gotoMain) : base(sender)
        {
            this.GotoMain = gotoMain;
        }

    }
}
