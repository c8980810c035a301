/*
 * Empty one-way message; its type and the sender forwarded to the base are all a receiver gets.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationSolveAddressPickPlaceMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationSolveAddressPickPlaceMessage(object sender) : base(sender)
        {
        }

        #endregion
    }
}
