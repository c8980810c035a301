// JalvaNex.Libraries.Droid, written for this project from its callers: what a hosted fragment asks
// of its activity to show its view model's messages and questions in the activity's dialogs.
using System.Threading.Tasks;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;

namespace JalvaNex.Libraries.Droid.Support.V7.Views
{
    public interface INotificationDialogsHost
    {
        /// <summary>Shows the message in the activity's message box (or toast).</summary>
        Task ShowNotificationAsync(NotificationGenericMessage message);

        /// <summary>Asks the question in the activity's question dialog; gives the person's answer.</summary>
        Task<NotificationGenericQuestionResult> AskQuestionAsync(NotificationGenericQuestionMessage message);

        /// <summary>Lets the person pick one of the question's own answers in the activity's selection dialog.</summary>
        Task<NotificationQuestionCustomAnswerResult> AskQuestionWithCustomAnswerAsync(NotificationQuestionWithCustomAnswerMessage message);
    }
}
