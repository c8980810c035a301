/*
 * One-way message carrying a NotificationContent object and a separate string, both assigned in
 * the constructor behind private setters. Nothing in this type links the two or checks one against
 * the other, so either may be null independently.
 */
using PelviDor.Mobile.Application.Core.Services.Notifications;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationG3NotificationArrivedMessage : NotificationOneWayMessage
    {
        #region Properties
        public NotificationContent Content { get; private set; }

        public string ContentString { get; private set; }
        #endregion
        #region Constructor

        public NotificationG3NotificationArrivedMessage(object sender, NotificationContent notificationContent, string contentString) : base(sender)
        {
            Content = notificationContent;
            ContentString = contentString;
        }

        #endregion
    }
}
