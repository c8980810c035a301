/*
 * Represents a selectable route detail condition with a condition type, a selected flag and a
 * description, each a bindable property that raises a change notification only when the assigned
 * value differs. There is no constructor, so all three start at their defaults: the enum's zero
 * value, false and null.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Routes.Details
{
    public class RouteCondition : Model
    {
        #region Fields
        private RouteDetailConditionTypeEnum _conditionType;
        private bool _isSelected;
        private string _description;
        #endregion
        #region Properties
        public RouteDetailConditionTypeEnum ConditionType
        {
            get => _conditionType;
            set  
            {
                if (_conditionType != value)
                {
                    _conditionType = value;
                    RaisePropertyChanged(() => ConditionType);
                }
            }
        }
        public bool IsSelected 
        {
            get => _isSelected;
            set 
            {
                // Toggling the selection notifies bindings; setting the same state again raises
                // nothing.
                if (_isSelected != value) 
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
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
