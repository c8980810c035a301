using JalvaNex.Plugins.Notification.Messages.Base;

namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Question
{
    /// <summary>
    /// A question with one of the fixed answer groups; it is answered with a
    /// <see cref="Result.NotificationGenericQuestionResult"/>.
    /// </summary>
    public class NotificationGenericQuestionMessage : NotificationTwoWayMessage
    {
        public string Question { get; private set; }

        public NotificationTwoWayAnswersGroupEnum PossibleAnswers { get; private set; }

        public NotificationGenericQuestionMessage(object sender, string question, NotificationTwoWayAnswersGroupEnum possibleAnswers = NotificationTwoWayAnswersGroupEnum.YesNo) : base(sender)
        {
            Question = question;
            PossibleAnswers = possibleAnswers;
        }
    }
}
