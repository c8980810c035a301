using System.Collections.Generic;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
	public class NotificationWaitingIssueResult : NotificationResultWithParameters
	{
		/// <summary>
		/// Gets the online parameter
		/// </summary>
		internal bool Online { get; private set; }
		/// <summary>
		/// Gets the details presentation info
		/// </summary>
		internal IDictionary<string, IDetailsPresentation> Details { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parameters">The message parameters, the first is the details presentation and the second the online</param>
		public NotificationWaitingIssueResult(NotificationTwoWayAnswersEnum answer, List<object> parameters) : base(answer, parameters)
		{
			// This is a direct cast, so a list shorter than two items, or items of other types,
			// throws here.
			this.Details = (IDictionary<string, IDetailsPresentation>) parameters[0];
			this.Online = (bool) parameters[1];
		}
	}
}
