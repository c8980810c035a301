/*
 * Pairs a services group kind, fixed at construction, with a bindable description. The constructor
 * writes the description field directly, so no change event fires then. Later assignments through
 * the setter notify only when the text differs.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Main
{
    public class ServiceGroupTypes : Model
    {
        #region Fields
        /// <summary>
        /// Read-only, so the group kind cannot change after the object is created.
        /// </summary>
        private readonly ServicesGroupTypesEnum _groupType;
        private string _description;
        #endregion

        #region Properties
        public ServicesGroupTypesEnum GroupType => _groupType;
        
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

        #region Constructor
        public ServiceGroupTypes(ServicesGroupTypesEnum groupType, string description)
        {
            _groupType = groupType;
            _description = description;
        }
        #endregion
    }
}
