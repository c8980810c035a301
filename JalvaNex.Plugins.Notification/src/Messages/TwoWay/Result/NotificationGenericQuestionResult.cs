/*
 * Carries the Yes or No answer to a generic question, which the question handlers send back as
 * their result.
 */
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;

namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Result
{
    /// <summary>
    /// The answer to a <see cref="NotificationGenericQuestionMessage"/>.
    /// </summary>
    public class NotificationGenericQuestionResult : NotificationQuestionAnswerResult
    {
        public NotificationGenericQuestionResult(NotificationTwoWayAnswersEnum answer) : base(answer)
        {
        }
    }
}
