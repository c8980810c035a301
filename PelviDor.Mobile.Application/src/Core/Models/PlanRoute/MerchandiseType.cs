/*
 * Pairs a merchandise type value with a description as a bindable model. Each setter returns early
 * when the new value equals the current one; otherwise it stores the value and raises a change
 * notification for that property.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.PlanRoute
{
    public class MerchandiseType : Model
    {
        #region Fields
        MerchandiseTypeEnum _type;
        string _description;
        #endregion

        #region Properties
        public MerchandiseTypeEnum Type
        {
            get {
                return _type;
            }
            set {
                // Enum values compare by value, so reassigning the same type is silent.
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
