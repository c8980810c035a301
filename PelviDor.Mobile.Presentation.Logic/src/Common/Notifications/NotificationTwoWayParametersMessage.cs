/*
 * Two-way message that records which group of answers the receiver may give. It also carries extra
 * values, copied from the params array into a new list when constructed.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationTwoWayParametersMessage : NotificationTwoWayMessage
    {
        public List<object> Parameters { get; set; }

        public NotificationTwoWayAnswersGroupEnum PossibleAnswers { get; set; }

        public NotificationTwoWayParametersMessage(object sender, NotificationTwoWayAnswersGroupEnum answers, params object[] parameters) : base(sender)
        {
            this.PossibleAnswers = answers;
            this.Parameters = parameters.ToList();
        }
    }
}
