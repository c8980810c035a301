using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Libraries.Core.Messages.OneWay
{
    /// <summary>
    /// Tells the views that the options of a view model's menu changed and the menu must be built
    /// again.
    /// </summary>
    public class NotificationUpdateSimpleMenuMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationUpdateSimpleMenuMessage"/> class.
        /// </summary>
        /// <param name="sender">The view model whose options changed.</param>
        /// <param name="menuType">The parts of the menu concerned.</param>
        public NotificationUpdateSimpleMenuMessage(object sender, ContextualMenuTypeEnum menuType) : base(sender)
        {
            MenuType = menuType;
        }

        /// <summary>
        /// The parts of the menu concerned.
        /// </summary>
        public ContextualMenuTypeEnum MenuType { get; }
    }
}
