/*
 * Generic notification for an error text that both constructors create in YesNo mode; the second
 * constructor also stores an option text, which otherwise stays null unless assigned through its
 * public setter.
 */
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationShowErrorMessage : NotificationGenericMessage
    {
        public string OptionText { get; set; }

        #region Constructor
        public NotificationShowErrorMessage(object sender, string message) : base(sender, message, NotificationModeEnum.YesNo)
        {
        }
        
        public NotificationShowErrorMessage(object sender, string message, string optionText) : base(sender, message, NotificationModeEnum.YesNo)
        {
            OptionText = optionText;
        }
        #endregion
    }
}
