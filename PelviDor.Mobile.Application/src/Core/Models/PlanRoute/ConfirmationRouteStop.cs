/*
 * Shows one planned route stop as an expandable services group in the planned routes context,
 * titled with a localized stop label and the arrival time as HH:mm. The constructor marks the stop
 * late when any child's parent time limit, read as UTC, falls before the arrival time. It also
 * reformats TimeLimitInfo to hours and minutes. ClickPointCommand passes this stop to the show
 * point command given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
using MvvmCross.Commands;

namespace PelviDor.Mobile.Application.Core.Models.PlanRoute
{
    public class ConfirmationRouteStop : ServicesGroup
    {
        #region PRIVATE

        private ICommand _onShowPointCommand;
        private string _id;
        private string _title;
        private bool _isLate;

        #endregion

        #region PROPERTIES
        public string Id 
        {
            get => _id;
            set 
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(() => Id);
                }
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public bool IsLate 
        {
            get => _isLate;
            set 
            {
                if (_isLate != value) 
                {
                    _isLate = value;
                    RaisePropertyChanged(() => IsLate);
                }
            }
        }
        #endregion

        private PlannedRouteStop _plannedRouteStop;
        public PlannedRouteStop PlannedRouteStop
        {
            get => _plannedRouteStop;
            set
            {
                if (_plannedRouteStop == value)
                {
                    return;

                }
                _plannedRouteStop = value;
                RaisePropertyChanged(() => PlannedRouteStop);
            }
        }

        ICommand _clickPointCommand;
        public ICommand ClickPointCommand
        {
            get { return _clickPointCommand; }
            set { _clickPointCommand = value; }
        }

        #region Constructor

        /// <summary>
        /// The base receives fixed placeholder id and title values; Id and Title are replaced below
        /// from the planned stop.
        /// </summary>
        public ConfirmationRouteStop(PlannedRouteStop plannedRouteStop, IEnumerable<IServicePresentation> collection, ICommand showPointCommand) : base("id", "title", collection, 0, "")
        {
            _clickPointCommand = new MvxCommand(OnClick);

            PlannedRouteStop = plannedRouteStop;
            IsExpanded = false;
            IsInitiallyExpanded = false;
            IsTitleVisible = true;
            IsPlannedRouteStop = true;
            Title = $"{TextSource.GetText("Label_Item_Stop")} {plannedRouteStop.ArrivalTime:HH:mm}";
            IsPlannedRoutesContext = true;
            Id = plannedRouteStop.Id;
            // Example: a child whose limit is 09:00 UTC, against an arrival at 09:30 +00:00,
            // compares as earlier, so IsLate becomes true. With no children it stays false.
            IsLate = ChildrenAsObservable.Any(s => new DateTimeOffset(s.Parent.GetTimeLimit(true), TimeSpan.Zero) < plannedRouteStop.ArrivalTime);

            _onShowPointCommand = showPointCommand;

            // TimeLimitInfo comes from the base and is parsed by Convert.ToDateTime using the
            // current culture. A full date and time is cut down to HH:mm, such as 14:05.
            if (!string.IsNullOrEmpty(TimeLimitInfo))
            {
                DateTime fechaTime = Convert.ToDateTime(TimeLimitInfo);
                TimeLimitInfo = string.Format("{0:HH:mm}", fechaTime);
            }
        }

        #endregion

        /// <summary>
        /// Always completes with false at once, for any stop.
        /// </summary>
        protected override Task<bool> GetOrderTypeAsync()
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Passes this stop as the command parameter; nothing happens when no show point command
        /// was given.
        /// </summary>
        public void OnClick()
        {
            _onShowPointCommand?.Execute(this);
        }
    }
}
