/*
 * Carries a franchise-assignment question to the notification layer and brings the driver's answer
 * back. The ask message sends the question with a yes/no/cancel answer group and passes the
 * question itself as its parameter. The result reads the question back out of its parameter list
 * and pairs it with the chosen assignment answer.
 */
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Plugins.Notification.Messages.Base;
using System.Collections.Generic;

namespace PelviDor.Mobile.Presentation.Logic.Views.Assign
{
    public class NotificationAskFranchiseMessage : NotificationTwoWayParametersMessage
    {
        public FranchiseAssignmentQuestion Question { get; private set; }

        public NotificationAskFranchiseMessage(object sender, FranchiseAssignmentQuestion question)
            : base(sender, JalvaNex.Plugins.Notification.Messages.TwoWay.Question.NotificationTwoWayAnswersGroupEnum.MBYesNoCancel, question)
        {
            Question = question;
        }
    }

    public class NotificationAskFranchiseResult : NotificationResultWithParameters
    {
        public FranchiseAssignmentQuestion Question { get; private set; }
        public FranchiseAssignAnswerTypeEnum AssignAnswer { get; set; }

        public NotificationAskFranchiseResult(JalvaNex.Plugins.Notification.Messages.TwoWay.Question.NotificationTwoWayAnswersEnum answer,
            FranchiseAssignAnswerTypeEnum assignAnswer,
            List<object> parameters) : base(answer, parameters)
        {
            // Expects the question as the first element of parameters; an empty list throws
            // ArgumentOutOfRangeException, and any other type there throws InvalidCastException.
            Question = (FranchiseAssignmentQuestion)parameters[0];
            AssignAnswer = assignAnswer;
        }

        /// <summary>
        /// The driver's choice among the question's options: a chosen option is the Yes answer,
        /// no choice the No answer.
        /// </summary>
        public NotificationAskFranchiseResult(FranchiseAssignAnswerTypeEnum assignAnswer, List<object> parameters)
            : this(assignAnswer == FranchiseAssignAnswerTypeEnum.NoAnswer
                    ? JalvaNex.Plugins.Notification.Messages.TwoWay.Question.NotificationTwoWayAnswersEnum.No
                    : JalvaNex.Plugins.Notification.Messages.TwoWay.Question.NotificationTwoWayAnswersEnum.Yes,
                assignAnswer, parameters)
        {
        }
    }
}
