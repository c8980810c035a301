/*
 * Raw shape of the notification JSON read by NotificationsService. Each controls entry becomes a
 * NotificationDetailItem subclass through the converter attached to that base type.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;

namespace PelviDor.Mobile.Application.Core.Services.Notifications
{
    public class NotificationContent
    {
		public string captureID { get; set; }
		public string screentitle { get; set; }
		public string screensubtitle { get; set; }
		public string capturetype { get; set; }
		public string capturenotifmessage { get; set; }
		public List<NotificationDetailItem> controls { get; set; }
	}
}
