using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Libraries.Core.Messages.OneWay
{
    /// <summary>
    /// Asks the views to hide a contextual menu.
    /// </summary>
    public class NotificationHideContextualMenuMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationHideContextualMenuMessage"/> class.
        /// </summary>
        /// <param name="sender">The view model that asks.</param>
        /// <param name="menuType">The menu to hide.</param>
        public NotificationHideContextualMenuMessage(object sender, ContextualMenuTypeEnum menuType) : base(sender)
        {
            MenuType = menuType;
        }

        /// <summary>
        /// The menu to hide.
        /// </summary>
        public ContextualMenuTypeEnum MenuType { get; }
    }
}
