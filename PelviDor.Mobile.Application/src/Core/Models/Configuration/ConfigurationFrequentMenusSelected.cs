/*
 * Stores a key and a description as a bindable model, and each setter raises a property change
 * notification only when the assigned value differs from the stored one.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public class ConfigurationFrequentMenusSelected : Model
    {
        #region Fields
        string _key;
        string _description;
        #endregion

        #region Properties

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                // Assigning the same string, or null over null, is ignored and raises no event.
                if (_key != value)
                {
                    _key = value;
                    RaisePropertyChanged(() => Key);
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
        #endregion
    }
}
