/*
 * Subclass of the library's custom-answer question message that adds nothing: the constructor
 * forwards the sender, the question text and the list of possible answers unchanged to the base.
 */
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationQuestionWithCustomAnswerMessageEx : NotificationQuestionWithCustomAnswerMessage
    {
        #region Constructor

        public NotificationQuestionWithCustomAnswerMessageEx(object sender, string question, IList<string> possibleAnswers) : base(sender, question, possibleAnswers)
        {

        }

        #endregion
    }
}
