/*
 * Carries no stream or other data itself; only its type and the sender passed to the base are
 * available.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationSaveSignatureStreamMessage : NotificationOneWayMessage
    {
        #region Constructor

        public NotificationSaveSignatureStreamMessage(object sender) : base(sender)
        {

        }

        #endregion
    }
}
