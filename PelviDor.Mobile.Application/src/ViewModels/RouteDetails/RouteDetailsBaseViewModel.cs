/*
 * Abstract base for route detail screens. Prepare deserializes a JSON route and may attach a
 * previous license plate. Bound properties expose the route, titles, conditions and observations
 * to the view, and the route is written to and read back from the MvvmCross state bundle.
 * Subclasses supply three abstract members that the base wires into the menu: the confirm option
 * runs ExecuteVehicleRegisterAsync and then opens the routes list as a new root, while the barcode
 * option toggles scanning. Back asks for confirmation before returning to the preparation routes
 * list.
 */
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.Core.Models.Routes.Details;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.ViewModels;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Models.Vehicle;

namespace PelviDor.Mobile.Application.ViewModels.RouteDetails
{
    public abstract class RouteDetailsBaseViewModel : PelviDorViewModel
    {
        //Injected vars
        private readonly IVehiclesBarcodesManager _vehiclesBarcodesManager;
        private readonly ISchedulesList _schedulesList;

        //Page binding
        private Route _CurrentRoute;
        private string _pageTitle;
        private string _subTitle;
        private ObservableCollection<RouteCondition> _conditions;
        private string _observations = string.Empty;
        private List<string> _usualSentences = new List<string>();


        public RouteDetailsBaseViewModel(IServicesFacade servicesFacade

            , IVehiclesBarcodesManager vehiclesBarcodesManager
           , ISchedulesList SchedulesList
           ) : base(servicesFacade)
        {
            //Ensure non-null
            _vehiclesBarcodesManager = vehiclesBarcodesManager ?? throw new ArgumentNullException(nameof(vehiclesBarcodesManager));
            _schedulesList = SchedulesList ?? throw new ArgumentNullException(nameof(SchedulesList));

        }

        /// <summary>
        /// A leading "M" is stripped from the plate, so "M1234ABC" becomes "1234ABC". A plate of
        /// just "M" becomes empty and is then ignored. The route is deserialized before the plate
        /// is applied, so PreviousLicensePlate is set on the new route. A null or empty plate
        /// leaves whatever value the JSON carried.
        /// </summary>
        public void Prepare(string vehicleSerialized, string vehicleLicensePlate)
        {
            if (!string.IsNullOrEmpty(vehicleLicensePlate) && vehicleLicensePlate.StartsWith("M"))
                vehicleLicensePlate = vehicleLicensePlate.Remove(0, 1);
            CurrentRoute = JsonConverter.DeserializeObject<Route>(vehicleSerialized);
            if (!string.IsNullOrEmpty(vehicleLicensePlate))
                CurrentRoute.PreviousLicensePlate = vehicleLicensePlate;
        }

        protected IVehiclesBarcodesManager VehiclesBarcodesManager => _vehiclesBarcodesManager;
        protected ISchedulesList SchedulesList => _schedulesList;

        #region Bound props
        public Route CurrentRoute
        {
            get => _CurrentRoute;
            set
            {
                // PropertyChanged is raised only when the assigned value differs from the current
                // one.
                if (_CurrentRoute != value)
                {
                    _CurrentRoute = value;
                    RaisePropertyChanged(() => CurrentRoute);
                }
            }
        }

        public string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    RaisePropertyChanged(() => PageTitle);
                }
            }
        }
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }
        /// <summary>
        /// These three setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged. Mutating UsualSentences in place raises nothing, because List has no change
        /// events.
        /// </summary>
        public ObservableCollection<RouteCondition> Conditions { get { return _conditions; } set { _conditions = value; RaisePropertyChanged(() => Conditions); } }
        public string Observations { get { return _observations; } set { _observations = value; RaisePropertyChanged(() => Observations); } }
        public List<string> UsualSentences { get { return _usualSentences; } set { _usualSentences = value; RaisePropertyChanged(() => UsualSentences); } }
        /// <summary>
        /// This reads CurrentRoute, so it needs Prepare or ReloadFromBundle to have run first. It
        /// raises no notification of its own when CurrentRoute changes.
        /// </summary>
        public bool IsVehicleCapacityEnabled => CurrentRoute.ManagementType == RouteTypeEnum.ROUTE_OPERATION;
        #endregion

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Data.Add throws if the key is already present. The key must match the one
            // ReloadFromBundle reads.
            bundle.Data.Add(nameof(CurrentRoute), JsonConverter.SerializeObject(CurrentRoute));
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // A missing key falls back to an empty string, which is still passed to the
            // deserializer.
            var routeSerialized = state.GetValue(nameof(CurrentRoute), String.Empty);
            CurrentRoute = JsonConverter.DeserializeObject<Route>(routeSerialized);
        }

        /// <summary>
        /// Only a YES answer navigates. A null result or any other answer keeps the user on this
        /// page.
        /// </summary>
        protected override async void OnBack()
        {
            var notificationResult = await NotificationManager.PublishAsync<NotificationResultWithParameters>(new NotificationCancelConfirmationMessage(this));
            if (notificationResult != null && ((JalvaNex.Plugins.Notification.Messages.TwoWay.Result.NotificationQuestionAnswerResult)notificationResult).Answer == JalvaNex.Plugins.Notification.Messages.TwoWay.Question.NotificationTwoWayAnswersEnum.YES)
            {
                // Back always returns to the preparation list, whatever the route's own
                // ManagementType is.
                await this.NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters
                {
                    ManagementType = RouteTypeEnum.ROUTE_PREPARATION
                }, NavigationStackModeEnum.OLDEST_ROOT);
            }
        }

        /// <summary>
        /// The barcode and confirm options are appended after those the base provides.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var result = base.CreateProvidedContextCommands();

            result.Add(OPTION_BARCODE);
            result.Add(OPTION_CONFIRM);

            return result;
        }

        public abstract Task UpdateSpecificVariablesAsync();

        public abstract Task ExecuteVehicleRegisterAsync();

        public abstract bool ConfirmOptionEnabled();

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption(MENUITEMID_CONFIRM, o =>
            {
                // Confirm is active only while the menu options are hidden and the subclass
                // reports it is enabled. The state is refreshed only when this method runs again.
                o.IsActive = !IsMenuOptionsVisible && ConfirmOptionEnabled();
            });
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                // Registration finishes before navigation starts. The list opened uses the route's
                // own ManagementType, unlike OnBack.
                case MENUITEMID_CONFIRM:
                    await ExecuteVehicleRegisterAsync();
                    await this.NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters() { ManagementType = CurrentRoute.ManagementType },
                        NavigationStackModeEnum.NEW_ROOT);
                    // break, not return, so the confirm option also falls through to
                    // base.ProcessOptionAsync.
                    break;

                case MENUITEMID_BARCODE:
                    BarcodeToggleCommand.Execute(null);
                    // The barcode option returns true directly and skips the base handler. Any
                    // other option goes straight to the base.
                    return true;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        /// <summary>
        /// Screens built on this class never allow the barcode read type to be changed.
        /// </summary>
        public override bool CanChangeBarcodeReadType { get { return false; } }
    }
}
