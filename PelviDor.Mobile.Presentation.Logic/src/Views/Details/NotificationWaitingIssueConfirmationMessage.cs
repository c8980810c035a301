using System.Collections.Generic;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
	/// <summary>
	/// The two parameters are passed in the order details and then online.
	/// NotificationWaitingIssueResult reads them back at indexes 0 and 1, so that order must stay
	/// the same.
	/// </summary>
	public class NotificationWaitingIssueConfirmationMessage : NotificationTwoWayParametersMessage
	{
		/// <summary>
		/// Creates the message with the details presentation info and the online parameter
		/// </summary>
		public NotificationWaitingIssueConfirmationMessage(object sender, IDictionary<string, IDetailsPresentation> multipleDetails, bool online) : base (sender, NotificationTwoWayAnswersGroupEnum.YesNoSave, multipleDetails, online)
		{
		}
	}
}
