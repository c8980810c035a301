using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Libraries.Core.Messages.OneWay
{
    /// <summary>
    /// Carries a result from one view model to the others (for example the option a picker
    /// selected).
    /// </summary>
    public class NotificationViewModelCommunicationMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationViewModelCommunicationMessage"/> class.
        /// </summary>
        /// <param name="sender">The view model that sends it.</param>
        /// <param name="result">The result carried.</param>
        public NotificationViewModelCommunicationMessage(object sender, object result) : base(sender)
        {
            Result = result;
        }

        /// <summary>
        /// The result carried.
        /// </summary>
        public object Result { get; }
    }
}
