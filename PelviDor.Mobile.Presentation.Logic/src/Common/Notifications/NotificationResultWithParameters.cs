/*
 * Answer to a two-way question that also carries extra values. The params overload copies the
 * array into a new list, while the list overload stores the given list instance itself.
 */
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Presentation.Logic.Common.Notifications
{
    public class NotificationResultWithParameters : NotificationQuestionAnswerResult
    {
        public List<object> Parameters { get; set; }

        public NotificationResultWithParameters(NotificationTwoWayAnswersEnum answer, params object[] parameters) : this(answer, parameters.ToList())
        {

        }

        public NotificationResultWithParameters(NotificationTwoWayAnswersEnum answer, List<object> parameters) : base(answer)
        {
            this.Parameters = parameters;
        }
    }
}
