/*
 * A view model for a page that lists a planned route's stops so they can be put in a new order
 * before advancing. Initialize clears the current route, loads stops bound to the show-point
 * command, stop points bound to the street-view command, and way points, then builds a subtitle
 * from the child and stop counts. Choosing a list item selects the matching map point, and a stop
 * point opens a street view at its coordinates. The advance option runs the reorder step, while
 * cancel and back both return to the main page.
 */
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using PelviDor.Mobile.Busines.Entities.Operation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
    public class ReorderPlannedRouteViewModel : PlannedRouteBaseViewModel
    {
        #region Variables

        private string _subTitle;
        private readonly ICommand _showPointCommand;
        private readonly ICommand _streetViewCommand;

        #endregion

        #region Properties

        public override string PageTitle => TextSource.GetText("Label_PageTitle_ReorderPlannedRoute");

        public string SubTitle
        {
            get => _subTitle;
            set
            {
                _subTitle = value;
                RaisePropertyChanged(() => SubTitle);
            }
        }

        public ICommand ShowPointCommand => _showPointCommand;
        public ICommand StreetViewCommand => _streetViewCommand;

        #endregion

        #region Constructors

        public ReorderPlannedRouteViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // The commands are built here so they already exist when Initialize hands them to the
            // stop and stop-point loaders.
            _showPointCommand = new MvvmCross.Commands.MvxCommand<ConfirmationRouteStop>(OnShowPoint);
            _streetViewCommand = new MvvmCross.Commands.MvxCommand<StopPoint>(OnShowStreetView);
        }

        #endregion

        #region Methods

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Advance and cancel are appended after whatever options the base class supplies.
            IList<IOption> toReturn = base.CreateProvidedContextCommands();
            toReturn.Add(OPTION_ADVANCE);
            toReturn.Add(OPTION_CANCEL);

            return toReturn;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            string captionId = selectedOptionId;
            // Ids other than these two fall through to the base class handling.
            switch (captionId)
            {
                case "MENUITEMID_ADVANCE":
                    await ReorderStopPointsAsync();
                    return true;

                case "MENUITEMID_CANCEL":
                    OnGoToMain();
                    return true;
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

        public override async void OnProcessOption(string selectedOptionId)
        {
            // The bool result is discarded, since this override returns void.
            await ProcessOptionAsync(selectedOptionId);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            CurrentPlannedRoute = null;

            await GetStopsAsync(ShowPointCommand, false);

            GetStopPoints(StreetViewCommand);

            await GetWayPointsAsync();

            // Sums children across all stops; for example, stops with 2, 4 and 1 children give 7,
            // so the format receives 7 and the stop count 3.
            var toReturn = 0;
            foreach (var stop in Stops)
            {
                toReturn+= stop.ChildrenAsObservable.Count();
            }

            SubTitle = string.Format(TextSource.GetText("Label_Item_ReorderRouteSubTitle"), toReturn, Stops.Count());
        }

        private void OnShowStreetView(StopPoint obj)
        {            
            // Both coordinates must hold values, because Value on an empty nullable throws.
            NavigateAsync<StreetViewModel, StreetViewParameters>(new StreetViewParameters
            {
                Latitud = obj.Latitud.Value,
                Longitud = obj.Longitud.Value
            });
        }

        private void OnShowPoint(ConfirmationRouteStop obj)
        {
            // Matches by title, so the first stop point with that title wins, and First throws
            // when none matches.
            SelectedMapPoint = StopPoints.First(p => p.Title == obj.Title) ;
        }

        protected override void OnBack()
        {
            // Back skips the base behaviour and returns straight to the main page.
            OnGoToMain();
        }

        #endregion
    }
}
