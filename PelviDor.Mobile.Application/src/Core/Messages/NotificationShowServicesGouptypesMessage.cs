/*
 * One-way message with no payload; only its type and the sender given to the base distinguish it.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowServicesGouptypesMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationShowServicesGouptypesMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
