using System.Collections.Generic;
using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Question
{
    /// <summary>
    /// A question whose answers are the given texts; it is answered with a
    /// <see cref="Result.NotificationQuestionCustomAnswerResult"/> holding the chosen text and its
    /// index.
    /// </summary>
    public class NotificationQuestionWithCustomAnswerMessage : NotificationTwoWayMessage
    {
        public string Question { get; private set; }

        public IList<string> PossibleAnswers { get; private set; }

        public NotificationQuestionWithCustomAnswerMessage(object sender, string question, IList<string> possibleAnswers) : base(sender)
        {
            Question = question;
            PossibleAnswers = possibleAnswers;
        }
    }
}
