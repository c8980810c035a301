/*
 * One bindable entry of the multi-select list, holding its order, display name, value and
 * selection flag. Each setter raises a change only when the value really differs, so setting an
 * equal value triggers no UI update.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
    public class MultiSelectListOption : Model
    {
        private int _order;
        /// <summary>
        /// Carries the caller's sort key through unchanged; the list view model returns it as the
        /// first tuple item.
        /// </summary>
        public int Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    RaisePropertyChanged(() => Order);
                }
            }
        }

        /// <summary>
        /// Name and Value start empty rather than null. The list view model lowercases Name when
        /// filtering, and it matches options by Value.
        /// </summary>
        private string _name= "";
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        private string _value= "";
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
        
        private bool _selected;
        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                }
            }
        }
    }
}
