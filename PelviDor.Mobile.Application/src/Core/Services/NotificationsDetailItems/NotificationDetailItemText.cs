/*
 * Plain text control for notifications. Text starts as an empty string and raises a change
 * notification only when an ordinal comparison finds the new text different.
 */
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems
{

    public class NotificationDetailItemText : NotificationDetailItem
    {
        private string _text = "";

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
    }
}
