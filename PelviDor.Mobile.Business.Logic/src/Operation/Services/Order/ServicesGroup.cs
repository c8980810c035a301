namespace PelviDor.Mobile.Business.Logic.Operation.Services.Order
{
    using PelviDor.Mobile.Business.Logic.Common;
    using PelviDor.Mobile.Busines.Entities.Operation;

    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Group of service presentations built by a services order; it marks whether it belongs to the
    /// planned routes list and whether it stands for a planned route stop.
    /// </summary>
    public class ServicesGroup : GroupItem<IServicePresentation>
    {
        private bool _isPlannedRoutesContext;
        private bool _isPlannedRouteStop;
        private string _timeLimitInfo;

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

        /// <summary>
        /// The time limit shown in the group's header (for a planned route stop, its HH:mm).
        /// </summary>
        public string TimeLimitInfo
        {
            get => _timeLimitInfo;
            set
            {
                if (_timeLimitInfo != value)
                {
                    _timeLimitInfo = value;
                    RaisePropertyChanged(() => TimeLimitInfo);
                }
            }
        }

        public ServicesGroup(string id, string title, IEnumerable<IServicePresentation> collection, int order = 0, string icon = "")
            : base(id, title, collection, order, icon)
        {
        }

        /// <summary>
        /// Whether the group's services follow the order type of the list; groups built for other
        /// purposes (such as the stops of a route confirmation) report false.
        /// </summary>
        protected virtual Task<bool> GetOrderTypeAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Copies the group and its children list (not the children themselves).
        /// </summary>
        public ServicesGroup(ServicesGroup groupToCopy)
            : base(groupToCopy)
        {
            IsPlannedRoutesContext = groupToCopy.IsPlannedRoutesContext;
            IsPlannedRouteStop = groupToCopy.IsPlannedRouteStop;
            TimeLimitInfo = groupToCopy.TimeLimitInfo;
        }
    }
}
