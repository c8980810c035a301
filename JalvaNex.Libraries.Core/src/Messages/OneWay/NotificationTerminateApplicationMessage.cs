using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Libraries.Core.Messages.OneWay
{
    /// <summary>
    /// Asks the host of the application to terminate it.
    /// </summary>
    public class NotificationTerminateApplicationMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationTerminateApplicationMessage"/> class.
        /// </summary>
        /// <param name="sender">The view model that asks.</param>
        public NotificationTerminateApplicationMessage(object sender) : base(sender)
        {
        }
    }
}
