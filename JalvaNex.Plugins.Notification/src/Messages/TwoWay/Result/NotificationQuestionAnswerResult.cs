/*
 * Holds the answer chosen for a two-way question. Answer is set once in the constructor and cannot
 * be changed afterwards.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;

namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Result
{
    /// <summary>
    /// The answer chosen for a question.
    /// </summary>
    public class NotificationQuestionAnswerResult : INotificationResult
    {
        public NotificationTwoWayAnswersEnum Answer { get; private set; }

        public NotificationQuestionAnswerResult(NotificationTwoWayAnswersEnum answer)
        {
            Answer = answer;
        }
    }
}
