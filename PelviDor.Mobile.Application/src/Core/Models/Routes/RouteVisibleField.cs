/*
 * Pairs a route visible field kind, fixed at construction, with a bindable description. The
 * constructor sets the description field directly, so no event fires then. Later changes through
 * the setter notify only when the text differs.
 */
using System.Linq.Expressions;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Routes
{
    public class RouteVisibleField:Model
    {
        #region Fields
        /// <summary>
        /// Read-only and exposed only through a getter, so the kind cannot change once the object
        /// is built.
        /// </summary>
        private readonly RoutesVisibleFieldsEnum _visibleFieldType;
        private string _description;
        #endregion

        #region Properties
        public RoutesVisibleFieldsEnum VisibleFieldType => _visibleFieldType;
        
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(()=>Description);
                }
            }
        }
        #endregion

        #region Constructor
        public RouteVisibleField(RoutesVisibleFieldsEnum visibleFieldType, string description)
        {
            _visibleFieldType = visibleFieldType;
            _description = description;
        }
        #endregion
    }
}
