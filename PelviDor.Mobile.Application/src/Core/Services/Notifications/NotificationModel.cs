/*
 * Bindable view of a notification, holding its id, title, subtitle, type and detail items. Each
 * setter raises a change notification only when the value differs; Guid and enum values compare by
 * value. For the item list the comparison is by reference, so adding to or removing from the
 * current list raises nothing, and assigning a new list is what notifies.
 */
using PelviDor.Mobile.Application.Core.Services.Notifications.NotificationsDetailItems;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using JalvaNex.Libraries.Core.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Services.Notifications
{
	public class NotificationModel : Model
	{
		private Guid _id;
		public Guid Id
		{
			get => _id;
			set
			{
				if (_id != value)
				{
					_id = value;
					RaisePropertyChanged(() => Id);
				}
			}
		}

		private string _title;
		public string Title
		{
			get => _title;
			set
			{
				if (_title != value)
				{
					_title = value;
					RaisePropertyChanged(() => Title);
				}
			}
		}

		private string _subTitle;
		public string SubTitle
		{
			get => _subTitle;
			set
			{
				if (_subTitle != value)
				{
					_subTitle = value;
					RaisePropertyChanged(() => SubTitle);
				}
			}
		}

		private NotificationTypeEnum _type;
		public NotificationTypeEnum Type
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

		private List<NotificationDetailItem> _notificationDetailItems;
		public List<NotificationDetailItem> NotificationDetailItems
		{
			get => _notificationDetailItems;
			set
			{
				if (_notificationDetailItems != value)
				{
					_notificationDetailItems = value;
					RaisePropertyChanged(() => NotificationDetailItems);
				}
			}
		}
	}
}
