using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    /// <summary>
    /// Yes/No question; the extra parameters travel with the message so the handler gets them back.
    /// </summary>
    public class NotificationCancelConfirmationMessage : NotificationTwoWayParametersMessage
    {
        public string Message {get;private set;}

        /// <summary>
        /// Without a message the text is null.
        /// </summary>
        /// <summary>
        /// A confirmation asked with no sender and no parameters.
        /// </summary>
        public NotificationCancelConfirmationMessage() : this(null, (string)null)
        {}

        public NotificationCancelConfirmationMessage(object sender, params object[] parameters) : this(sender,null, parameters)
        {}

        public NotificationCancelConfirmationMessage(object sender, string message, params object[] parameters) : base(sender, NotificationTwoWayAnswersGroupEnum.YesNo, parameters)
        {
            this.Message = message;
        }

    }
}
