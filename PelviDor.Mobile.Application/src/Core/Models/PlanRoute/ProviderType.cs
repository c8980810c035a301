/*
 * Holds a provider type and its description as a bindable model. Its setters store a new value and
 * raise that property's change notification, and do nothing when the value is unchanged.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.PlanRoute
{
    public class ProviderType : Model
    {
        #region Fields
        ProviderTypeEnum _type;
        string _description;
        #endregion

        #region Properties
        public ProviderTypeEnum Type
        {
            get => _type;
            set
            {
                // Returning early keeps bindings from reacting when the same enum value is
                // assigned again.
                if (_type == value)
                {
                    return;
                }

                _type = value;
                RaisePropertyChanged(() => Type);
            }
        }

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
        #endregion
    }
}
