/*
 * Holds a relay recipient's description and an IsMyFranchise flag as a bindable model whose
 * setters notify only on real changes.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Relay
{
    public class NewRelayRecipient : Model
    {
        #region Fields
        string _description;
        bool _isMyFranchise;
        #endregion

        #region Properties
        public string Description
        {
            get => _description;
            set
            {
                if (_description == value)
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public bool IsMyFranchise
        {
            get => _isMyFranchise;
            set
            {
                if (_isMyFranchise == value)
                {
                    return;
                }
                _isMyFranchise = value;
                RaisePropertyChanged(() => IsMyFranchise);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Assigns through the setters, so any description other than null raises an event.
        /// IsMyFranchise raises one only when passed true, because the field starts false.
        /// </summary>
        public NewRelayRecipient(string description, bool isMyFranchise)
        {
            Description = description;
            IsMyFranchise = isMyFranchise;
        }
        #endregion
    }
}
