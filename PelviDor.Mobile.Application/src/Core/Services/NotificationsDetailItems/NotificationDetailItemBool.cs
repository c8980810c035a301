/*
 * A notification detail item that pairs a boolean value with label text and a parameter string,
 * and raises a property-change notification whenever one of the three actually changes.
 */
using PelviDor.Mobile.Presentation.Logic.Services;
using System.Linq.Expressions;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems
{
    public class NotificationDetailItemBool : NotificationDetailItem
    {
        private bool _Value;
        public bool Value
        {
            get => _Value; set
            {
                // Compares before assigning, so setting the current value again raises no
                // notification and bound listeners are not updated for nothing.
                if (_Value != value)
                {
                    _Value = value;
                    // The lambda names the property through an expression, so renaming Value keeps
                    // the notification name in step.
                    RaisePropertyChanged<bool>(() => Value);
                }
            }
        }

        private string _text;
        public string Text
        {
            get => _text; set
            {
                // String != compares contents, so assigning an equal but separate string raises
                // nothing. Going from null to "" counts as a change.
                if (_text != value)
                {
                    _text = value;
                    RaisePropertyChanged<string>(() => Text);
                }
            }
        }

        private string _parameter;
        public string Parameter
        {
            get => _parameter; set
            {
                if (_parameter != value)
                {
                    _parameter = value;
                    RaisePropertyChanged<string>(() => Parameter);
                }
            }
        }
    }
}
