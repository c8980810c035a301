namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using PelviDor.Mobile.Business.Logic.Common;
    using PelviDor.Mobile.Busines.Entities.Operation;

    using System.Collections.Generic;

    /// <summary>
    /// Group of service presentations built by a services order; it marks whether it belongs to the
    /// planned routes list and whether it stands for a planned route stop.
    /// </summary>
    public class ServicesGroup : GroupItem<IServicePresentation>
    {
        private bool _isPlannedRoutesContext;
        private bool _isPlannedRouteStop;

        /// <summary>
        /// Whether the group is shown in the planned routes list.
        /// </summary>
        public bool IsPlannedRoutesContext
        {
            get => _isPlannedRoutesContext;
            set
            {
                if (_isPlannedRoutesContext != value)
                {
                    _isPlannedRoutesContext = value;
                    RaisePropertyChanged(() => IsPlannedRoutesContext);
                }
            }
        }

        /// <summary>
        /// Whether the group stands for a stop of the planned route.
        /// </summary>
        public bool IsPlannedRouteStop
        {
            get => _isPlannedRouteStop;
            set
            {
                if (_isPlannedRouteStop != value)
                {
                    _isPlannedRouteStop = value;
                    RaisePropertyChanged(() => IsPlannedRouteStop);
                }
            }
        }

        public ServicesGroup(string id, string title, IEnumerable<IServicePresentation> collection, int order = 0, string icon = "")
            : base(id, title, collection, order, icon)
        {
        }

        /// <summary>
        /// Copies the group and its children list (not the children themselves).
        /// </summary>
        public ServicesGroup(ServicesGroup groupToCopy)
            : base(groupToCopy)
        {
            IsPlannedRoutesContext = groupToCopy.IsPlannedRoutesContext;
            IsPlannedRouteStop = groupToCopy.IsPlannedRouteStop;
        }
    }
}
