using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Result
{
    /// <summary>
    /// The answer to a <see cref="Question.NotificationQuestionWithCustomAnswerMessage"/>: the
    /// chosen text and its index in the possible answers (null and a negative index when none was
    /// chosen).
    /// </summary>
    public class NotificationQuestionCustomAnswerResult : INotificationResult
    {
        public string SelectedAnswer { get; private set; }

        public int SelectedAnswerIndex { get; private set; }

        public NotificationQuestionCustomAnswerResult(string selectedAnswer, int selectedAnswerIndex)
        {
            SelectedAnswer = selectedAnswer;
            SelectedAnswerIndex = selectedAnswerIndex;
        }
    }
}
