/*
 * List-choice control for notifications, in which Elements drives the other values. Setting
 * Elements rebuilds Options as the element texts in the same order. Setting SelectedElement by
 * text looks up the matching element and stores it in SelectedOption, which keeps the text and the
 * object in step. Hint likewise copies itself into HintValue.
 */
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems
{
    public class NotificationDetailItemList : NotificationDetailItem
    {
        private string _hint;
        public string Hint
        {
            get => _hint;
            set
            {
                if (_hint != value)
                {
                    _hint = value;
                    // Setting Hint overwrites HintValue, but setting HintValue alone leaves Hint
                    // unchanged.
                    HintValue = value;
                    RaisePropertyChanged(() => Hint);
                }
            }
        }

        private string _hintValue;
        public string HintValue
        {
            get => _hintValue;
            set
            {
                if (_hintValue != value)
                {
                    _hintValue = value;
                    RaisePropertyChanged(() => HintValue);
                }
            }
        }

        private string _selectedElement;
        public string SelectedElement
        {
            get => _selectedElement;
            set
            {
                if (_selectedElement != value)
                {
                    _selectedElement = value;
                    // Elements must already be set and contain this text. Among duplicate texts
                    // the first element wins; no match throws, and so do null Elements. Setting
                    // SelectedOption directly does not update SelectedElement.
                    SelectedOption = Elements.First(a => a.Text == value);
                    RaisePropertyChanged(() => SelectedElement);
                }
            }
        }

        private ObservableCollection<string> _options;
        public ObservableCollection<string> Options
        {
            get => _options;
            set
            {
                if (_options != value)
                {
                    _options = value;
                    RaisePropertyChanged(() => Options);
                }
            }
        }

        private ObservableCollection<NotificationElement> _elements;
        public ObservableCollection<NotificationElement> Elements
        {
            get => _elements;
            set
            {
                if (_elements != value)
                {
                    _elements = value;
                    // Null Elements throws here, and items added to the collection after it is
                    // assigned do not update Options.
                    Options = new ObservableCollection<string>(value.Select(a => a.Text).ToList());
                    RaisePropertyChanged(() => Elements);
                }
            }
        }

        private NotificationElement _selectedOption;
        public NotificationElement SelectedOption
        {
            get => _selectedOption;
            set
            {
                if (_selectedOption != value)
                {
                    _selectedOption = value;
                    RaisePropertyChanged(() => SelectedOption);
                }
            }
        }

        private string _parameter;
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
