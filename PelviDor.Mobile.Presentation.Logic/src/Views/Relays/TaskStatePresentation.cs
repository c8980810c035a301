/*
 * A bindable pair of display text and state value for one task-state choice. Each setter raises a
 * property change only when the new string differs, so assigning the same value again sends no
 * notification.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class TaskStatePresentation : Model
    {
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }
        private string _description;

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }
        private string _value;
    }
}
