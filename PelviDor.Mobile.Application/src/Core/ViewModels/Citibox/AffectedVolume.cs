/*
 * Holds one affected-volume entry for binding: its number, the text shown for it, and whether it
 * may be deleted. Each setter stores the value and raises a property change only when the value
 * differs, so bound views are not refreshed by repeated assignments of the same value.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.ViewModels.Citibox
{
    public class AffectedVolume : Model
    {
        /// <summary>
        /// _number starts as an empty string, but _displayValue starts as null, so a binding that
        /// reads DisplayValue before it is set gets null.
        /// </summary>
        private string _number = "", _displayValue;
        /// <summary>
        /// Deletion is allowed by default until a caller sets this to false.
        /// </summary>
        private bool _allowDelete = true;

        public string Number
        {
            get => _number;
            set
            {
                // String inequality compares contents, so assigning equal text raises no
                // notification.
                if (_number != value)
                {
                    _number = value;
                    RaisePropertyChanged(() => Number);
                }
            }
        }

        public string DisplayValue
        {
            get => _displayValue;
            set
            {
                if (_displayValue != value)
                {
                    _displayValue = value;
                    RaisePropertyChanged(() => DisplayValue);
                }
            }
        }

        public bool AllowDelete
        {
            get => _allowDelete;
            set
            {
                if (_allowDelete != value)
                {
                    _allowDelete = value;
                    RaisePropertyChanged(() => AllowDelete);
                }
            }
        }
    }
}
