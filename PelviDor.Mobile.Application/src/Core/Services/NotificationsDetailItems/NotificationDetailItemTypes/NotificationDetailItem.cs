/*
 * Common base of notification controls, holding their Type. The attribute makes Json.NET build
 * each NotificationDetailItem value, such as each entry of NotificationContent.controls, through
 * NotificationDetailItemsJsonCreationConverter, which picks the subclass.
 */
using PelviDor.Mobile.Application.Core.Services.NotificationDetailItems;
using PelviDor.Mobile.Application.Core.Services.Notifications;
using JalvaNex.Libraries.Core.Models;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes
{
	[JsonConverter(typeof(NotificationDetailItemsJsonCreationConverter))]
	public class NotificationDetailItem : Model
	{
		private NotificationDetailItemTypeEnum _type;

		public NotificationDetailItemTypeEnum Type
		{
			get => _type;
			set
			{
				if (_type != value)
				{
					_type = value;
					RaisePropertyChanged(() => Type);
				}
			}
		}

	}


}
