/*
 * Signature pad control for notifications. It holds a Text and a Parameter, both starting as empty
 * strings rather than null, and raises change notifications only on real changes. OnSetValue is
 * only stored here; nothing in this class invokes it.
 */
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using System;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems
{

    public class NotificationDetailItemSignaturePad : NotificationDetailItem
    {
        public Action OnSetValue { get; set; } = null;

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

        private string _parameter = "";

        public string Parameter
        {
            get => _parameter;
            set
            {
                if (_parameter != value)
                {
                    _parameter = value;
                    RaisePropertyChanged(() => Parameter);
                }
            }
        }
    }
}
