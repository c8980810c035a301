/*
 * Shows a planned route for final confirmation and then saves it. MvvmCross calls Prepare first
 * with the navigation parameters; it restores the route from its JSON form and fills in the start
 * time, finish time and starting place. Initialize then runs, and only when a route was restored
 * does it load stops, stop points and way points through base-class helpers and build the summary
 * subtitle. Choosing the confirm menu option saves CurrentPlannedRoute and returns to the main
 * page in reset mode. Going back asks the user first and closes the screen only on a Yes answer.
 */
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Presentation.Logic.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
    /// <summary>
    /// Implementing IMvxViewModel&lt;ConfirmRouteParameters&gt; is what makes MvvmCross hand the
    /// navigation payload to Prepare.
    /// </summary>
    public class ConfirmRouteViewModel : PlannedRouteBaseViewModel, IMvxViewModel<ConfirmRouteParameters>
    {
        #region Variables
        
        private string _subTitle;
        private string _startTime;
        private string _finishTime;
        private string _startingPlace;

        #endregion

        #region Properties
        
        public override string PageTitle => TextSource.GetText("Label_PageTitle_ConfirmRoute");

        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                _subTitle = value;
                RaisePropertyChanged(() => SubTitle);
            }
        }

        public string StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                RaisePropertyChanged(() => StartTime);
            }
        }

        public string FinishTime
        {
            get { return _finishTime; }
            set
            {
                _finishTime = value;
                RaisePropertyChanged(() => FinishTime);
            }
        }

        public string StartingPlace
        {
            get { return _startingPlace; }
            set
            {
                _startingPlace = value;
                RaisePropertyChanged(() => StartingPlace);
            }
        }

        /// <summary>
        /// These coordinates are plain auto-properties without change notification, so a bound view
        /// is not told if they change after Prepare.
        /// </summary>
        public double StartingPlaceLatitude { get; set; }

        public double StartingPlaceLongitude { get; set; }

        private readonly ICommand _showPointCommand;

        public ICommand ShowPointCommand => _showPointCommand;

        private readonly ICommand _streetViewCommand;

        public ICommand StreetViewCommand => _streetViewCommand;

        private readonly ICommand _showStartPointCommand;

        public ICommand ShowStartPointCommand => _showStartPointCommand;

        #endregion

        #region Constructors

        public ConfirmRouteViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // Each command is typed. ShowPoint and ShowStartPoint expect a ConfirmationRouteStop,
            // while StreetView expects a StopPoint.
            _showPointCommand = new MvxCommand<ConfirmationRouteStop>(OnShowPoint);
            _streetViewCommand = new MvxCommand<StopPoint>(OnShowStreetView);
            _showStartPointCommand = new MvxCommand<ConfirmationRouteStop>(OnShowStartPoint);
        }

        #endregion

        #region Overrided Methods

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Appends the confirm option to whatever options the base class already provides.
            IList<IOption> options = base.CreateProvidedContextCommands();

            options.Add(OPTION_CONFIRM);

            return options;
        }


        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Save and navigation run inside one DoWorkAsync call with a busy text. Navigation is
            // awaited after SaveAsync, so the main page is only requested once the save has
            // returned.
            if (selectedOptionId == "MENUITEMID_CONFIRM")
            {

                // Update route
                await DoWorkAsync(async () =>
                {
                    await RoutePlannerService.SaveAsync(CurrentPlannedRoute);

                    // Return to main page
                    await NavigateAsync<MainViewModel, MainParameters>(new MainParameters
                    {
                        NavigationParameters = new MainViewModelNavigationParameters()
                        {
                            Mode = InitializeModeEnum.Reset,
                            ServicesOrderByPlannedRoute = true
                        }
                    });
                }, TextSource.GetText("Message_Busy_Loading"), false);

                // Returning true marks the option as handled here. Any other id falls through to
                // the base class.
                return true;
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

        public override async void OnProcessOption(string selectedOptionId)
        {
            // This async void entry point lets callers that cannot await trigger option handling;
            // the boolean result is discarded.
            await ProcessOptionAsync(selectedOptionId);
        }

        #endregion

        #region Public Methods

        public override async Task Initialize()
        {
            await base.Initialize();

            // A null route means Prepare received no serialized route. In that case nothing is
            // loaded and SubTitle stays null.
            if (CurrentPlannedRoute != null)
            {
                // Stops are loaded first and wired to ShowPointCommand. Then stop points are wired
                // to StreetViewCommand, and way points come last.
                await GetStopsAsync(ShowPointCommand, true);

                GetStopPoints(StreetViewCommand, null);

                await GetWayPointsAsync();

                // The labels are localised. For example, with 3 services, StopsCount 5, Minutes 42
                // and Kms 18, the text reads "3 <services>, 5 <stops>, 42 <min>, 18 <km>".
                SubTitle = $"{CountServices()} {TextSource.GetText("Label_Item_ServicesLabel")}, {CurrentPlannedRoute.StopsCount} {TextSource.GetText("Label_Item_Stops")}, {CurrentPlannedRoute.Minutes} {TextSource.GetText("Label_Item_Min")}, {CurrentPlannedRoute.Kms} {TextSource.GetText("Label_Item_Km")}";
            }
        }

        public void Prepare(ConfirmRouteParameters parameter) {

            // The parameter is dereferenced without a null check. An empty or null serialized
            // route leaves CurrentPlannedRoute at its previous value.
            if (!string.IsNullOrEmpty(parameter.PlannedRouteSerialized))
            {
                this.CurrentPlannedRoute = JsonConverter.DeserializeObject<PlannedRoute>(parameter.PlannedRouteSerialized);
            }
            this.StartTime = parameter.StartTime;
            this.FinishTime = parameter.FinishTime;
            // The text is the localised label followed by " &" and the place name from the
            // parameter.
            this.StartingPlace = $"{TextSource.GetText("Label_item_PlanRouteStartingPlace")} &{ parameter.StartingPlace}";
            this.StartingPlaceLatitude = parameter.StartingPlaceLatitude;
            this.StartingPlaceLongitude = parameter.StartingPlaceLongitude;
        }
        #endregion

        #region Actions

        protected async override void OnBack()
        {
            string questionMessage = TextSource.GetText("Message_Question_ConfirmLooseChangesConfirmRoute");
            NotificationGenericQuestionResult notificationGenericQuestionResult = await NotificationManager.PublishGenericQuestionNotificationAsync(questionMessage, NotificationTwoWayAnswersGroupEnum.YesNo, "DEFAULT");

            // A null result is treated like No, so the screen stays open.
            if (notificationGenericQuestionResult != null && notificationGenericQuestionResult.Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                CloseAndRemoveContext(this);
            }
        }

        private void OnShowStreetView(StopPoint obj) {
            // Latitud and Longitud are nullable, and reading .Value throws if the stop point lacks
            // either one.
            NavigateAsync<StreetViewModel, StreetViewParameters>(new StreetViewParameters()
            {
                Latitud = obj.Latitud.Value,
                Longitud = obj.Longitud.Value
            });
        }

        private void OnShowPoint(ConfirmationRouteStop obj)
        {
            // First throws if no stop point has this title. When titles repeat, the earliest match
            // is selected.
            SelectedMapPoint = StopPoints.First(p => p.Title == obj.Title);
        }

        private void OnShowStartPoint(ConfirmationRouteStop obj)
        {
            // Publishes a message carrying this view model on the "DEFAULT" channel; whoever
            // receives it handles the display.
            NotificationManager.PublishAsync(new NotificationShowStartingPointMessage(this), "DEFAULT");
        }

        #endregion


    }
}
