/*
 * A bindable item for one received volume, holding service number, reference, description and a
 * selection flag. Each of these four raises a property-changed notification through the Model
 * base's RaisePropertyChanged, but only when its value actually changes. Number is a plain
 * auto-property and sends no notification.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.VolumesReceived
{
    public class VolumeReceived : Model
    {
        #region Fields

        private string _serviceNumber;
        private string _reference;
        private string _description;
        private bool _isSelected;

        #endregion

        #region Properties

        public string ServiceNumber
        {
            get => _serviceNumber;
            set
            {
                // Assigning an equal value is ignored, so setting the same text again raises no
                // event, and strings compare here by value, not reference. Reference, Description
                // and IsSelected follow the same pattern.
                if (_serviceNumber != value)
                {
                    _serviceNumber = value;
                    RaisePropertyChanged(() => ServiceNumber);
                }
            }
        }

        public string Reference
        {
            get => _reference;
            set
            {
                if (_reference != value)
                {
                    _reference = value;
                    RaisePropertyChanged(() => Reference);
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// Number raises no PropertyChanged, so bindings are not told when it changes.
        /// </summary>
        public int Number { get; set; }

        #endregion
    }
}
