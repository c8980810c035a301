/*
 * A single option of a notification list. NotificationDetailItemList copies each Text into its
 * Options and matches SelectedElement against it, while Value is carried alongside; both setters
 * notify only on change.
 */
using PelviDor.Mobile.Application.Core.Services.NotificationDetailItems;
using PelviDor.Mobile.Application.Core.Services.Notifications;
using JalvaNex.Libraries.Core.Models;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes
{
	public class NotificationElement : Model
	{
		private string _text;

		public string Text
		{
			get => _text;
			set
			{
				if (_text != value)
				{
					_text = value;
					RaisePropertyChanged(() => Text);
				}
			}
		}

		private string _value;

		public string Value
		{
			get => _value;
			set
			{
				if (_value != value)
				{
					_value = value;
					RaisePropertyChanged(() => Value);
				}
			}
		}
	}
}
