/*
 * A notification detail item carrying label text, a parameter string and a
 * NotificationCaptureImageTypeEnum value. Each of the three raises a property-change notification
 * only when its value differs from the stored one. It also holds a callback in OnSetValue.
 */
using System;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems
{
    public class NotificationDetailItemCaptureImage : NotificationDetailItem
    {
        private string _text;

        private string _parameter;

        private NotificationCaptureImageTypeEnum _capture;

        #region Public properties

        /// <summary>
        /// A plain auto-property: unlike Text, Parameter and Capture, assigning a callback here
        /// raises no change notification.
        /// </summary>
        public Action OnSetValue { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged<string>(() => Text);
                }
            }
        }

        public string Parameter
        {
            get => _parameter;
            set
            {
                if (_parameter != value)
                {
                    _parameter = value;
                    RaisePropertyChanged<string>(() => Parameter);
                }
            }
        }

        public NotificationCaptureImageTypeEnum Capture
        {
            get => _capture;
            set
            {
                // Enum values compare by their underlying number, so two enum members with the
                // same number count as equal and raise nothing.
                if (_capture != value)
                {
                    _capture = value;
                    RaisePropertyChanged<NotificationCaptureImageTypeEnum>(() => Capture);
                }
            }
        }
        #endregion

    }
}
