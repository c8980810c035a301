/*
 * One-way message without data of its own; the constructor forwards the sender and leaves
 * everything else to the base.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowRoutesSearchMessage : NotificationOneWayMessage
    {

        #region Constructor

        public NotificationShowRoutesSearchMessage(object sender) : base(sender)
        {
        }

        #endregion
    }
}
