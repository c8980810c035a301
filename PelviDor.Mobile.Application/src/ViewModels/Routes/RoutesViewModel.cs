/*
 * View model for a screen that lists routes, grouped into a delivery page and a shipping page. It
 * loads schedules, service types and vehicle types, turns each schedule into a route, and keeps
 * only routes entering within one day of the current date. It then hands each page its share of
 * the routes. It also drives the context menu, the per-page filter commands, the choice of visible
 * fields and barcode scans that open a route's detail screen. MvvmCross calls Prepare with the
 * navigation parameter before Initialize, and Initialize uses that stored management type to pick
 * the starting page. SelectedRoutesVisibleFields is read each time routes are rebuilt, so a new
 * selection takes effect only when the lists are refreshed.
 */
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Utilities.Results;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Plugins.Barcode.Common;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.Vehicles;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using JalvaNex.Libraries.Core.ViewModels;
using Newtonsoft.Json;
using JalvaNex.Libraries.Core.Common;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;

namespace PelviDor.Mobile.Application.ViewModels.Routes
{
    /// <summary>
    /// Implementing IMvxViewModel&lt;RoutesParameters&gt; makes MvvmCross pass the navigation
    /// parameter to Prepare before Initialize runs.
    /// </summary>
    public class RoutesViewModel : PelviDorViewModel, IMvxViewModel<RoutesParameters>
    {
        #region Private Members

        /// <summary>
        /// Routes whose ServiceTypeId equals this value open the franchise detail screens; all
        /// other routes open the platform detail screens.
        /// </summary>
        private const int FRANCHISE_SERVICE_TYPE_ID = 6;

        /// <summary>
        /// Management type the screen starts on, set by Prepare or restored from the bundle;
        /// InitializeAsync uses it to choose CurrentManagementType and CurrentPageIndex.
        /// </summary>
        private RouteTypeEnum _initManagementType;

        /// <summary>
        /// All three list services are queried on every route reload in LoadVehiclesAsync.
        /// </summary>
        private readonly IServicesTypesList _servicesTypesList;
        private readonly IVehicleTypesList _vehicleTypesList;
        private readonly ISchedulesList    _schedulesList;
        /// <summary>
        /// Parses scanned barcode text into a typed result (platform, franchise, or franchise and
        /// user) for ProcessBarcodeReaderResultAsync.
        /// </summary>
        private readonly IVehiclesBarcodesManager _vehiclesBarcodesManager;

        /// <summary>
        /// Starts as an empty collection, so loops and index checks in this class see zero pages
        /// rather than null before InitializeAsync replaces it.
        /// </summary>
        private ObservableCollection<RoutesTypeViewModel> _routesTypes = new ObservableCollection<RoutesTypeViewModel>();
        /// <summary>
        /// Index into RoutesTypes used by OnFilter and ClearFilter; it becomes -1 when the initial
        /// management type matches no page, which those methods guard against.
        /// </summary>
        private int _currentPageIndex;
        private RoutesTypeViewModel _currentManagementType;
        /// <summary>
        /// Choices offered in the visible fields picker; null until InitializeAsync fills it.
        /// </summary>
        private ObservableCollection<RouteVisibleField> _routesVisibleFields;
        private string _filterLicensePlateValue = string.Empty;
        private string _filterRouteValue = string.Empty;
        private string _filterVehicleValue = string.Empty;
        private string _filterServiceValue = string.Empty;

        private readonly ICommand _pageSelectedCommand;
        private readonly ICommand _filterCommand;
        private readonly ICommand _showAllCommand;
        private readonly ICommand _acceptVisibleFieldsCommand;
        private readonly ICommand _cancelVisibleFieldsCommand;

        /// <summary>
        /// Fields the user chose to show; LoadVehiclesAsync turns this into two flags that shape
        /// every Route it builds.
        /// </summary>
        private ObservableCollection<RouteVisibleField> _selectedRoutesVisibleFields = new ObservableCollection<RouteVisibleField>();

        #endregion

        #region Protected Properties

        protected IServicesTypesList ServicesTypesList
        {
            get { return _servicesTypesList;}
        }

        protected IVehicleTypesList VehicleTypesList
        {
            get { return _vehicleTypesList;}
        }
        protected ISchedulesList SchedulesList
        {
            get { return _schedulesList; }
        }

        protected IVehiclesBarcodesManager VehiclesBarcodesManager
        {
            get { return _vehiclesBarcodesManager; }
        }

        #endregion

        #region UI Properties

        [PropagateCollectionChange]
        public ObservableCollection<RoutesTypeViewModel> RoutesTypes
        {
            get { return _routesTypes; }
            // Private setter: only InitializeAsync replaces the collection, and the two pages keep
            // their positions (delivery at 0, shipping at 1).
            private set
            {
                if (_routesTypes != value)
                {
                    _routesTypes = value;
                    RaisePropertyChanged(() => RoutesTypes);
                }
            }
        }

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    RaisePropertyChanged(() => CurrentPageIndex);
                }
            }
        }

        /// <summary>
        /// Changing the page raises the property and starts an analytics view-switch log; that task
        /// isn't awaited, so the setter returns before logging completes.
        /// </summary>
        public RoutesTypeViewModel CurrentManagementType
        {
            get { return _currentManagementType; }
            set
            {
                if (_currentManagementType != value)
                {
                    _currentManagementType = value;
                    RaisePropertyChanged(() => CurrentManagementType);
                    LogPageChangeAsync();
                }
            }
        }

        /// <summary>
        /// False when no page is current; it gates the advance menu option so that
        /// ProcessOptionAsync can take the first selected route.
        /// </summary>
        protected bool HasRoutesSelected
        {
            get { return CurrentManagementType != null && CurrentManagementType.HasRoutesSelected; }
        }

        public bool HasRoutesUnread
        {
            get { return CurrentManagementType != null && CurrentManagementType.HasRoutesUnread; }
        }

        public override bool CanChangeBarcodeReadType
        {
            get { return false; }
        }

        /// <summary>
        /// The four filter values only raise change notifications here; OnFilter hands the work to
        /// the current page's ApplyFilter, and ClearFilter resets all four to empty.
        /// </summary>
        public string FilterLicensePlateValue
        {
            get { return _filterLicensePlateValue; }
            set
            {
                if (_filterLicensePlateValue != value)
                {
                    _filterLicensePlateValue = value;
                    RaisePropertyChanged<string>(() => FilterLicensePlateValue);
                }
            }
        }

        public string FilterRouteValue
        {
            get { return _filterRouteValue; }
            set
            {
                if (_filterRouteValue != value)
                {
                    _filterRouteValue = value;
                    RaisePropertyChanged<string>(() => FilterRouteValue);
                }
            }
        }

        public string FilterVehicleValue
        {
            get { return _filterVehicleValue; }
            set
            {
                if (_filterVehicleValue != value)
                {
                    _filterVehicleValue = value;
                    RaisePropertyChanged<string>(() => FilterVehicleValue);
                }
            }
        }

        public string FilterServiceValue
        {
            get { return _filterServiceValue; }
            set
            {
                if (_filterServiceValue != value)
                {
                    _filterServiceValue = value;
                    RaisePropertyChanged<string>(() => FilterServiceValue);
                }
            }
        }

        public ObservableCollection<RouteVisibleField> RoutesVisibleFields
        {
            get { return _routesVisibleFields; }
            set
            {
                if (_routesVisibleFields != value)
                {
                    _routesVisibleFields = value;
                    RaisePropertyChanged(() => RoutesVisibleFields);
                }
            }
        }

        public ObservableCollection<RouteVisibleField> SelectedRoutesVisibleFields
        {
            get { return _selectedRoutesVisibleFields; }
            set
            {
                if (_selectedRoutesVisibleFields != value)
                {
                    _selectedRoutesVisibleFields = value;
                    RaisePropertyChanged(() => SelectedRoutesVisibleFields);
                }
            }
        }

        #endregion

        #region Commands

        public ICommand PageSelectedCommand
        {
            get { return _pageSelectedCommand; }
        }

        public ICommand FilterCommand
        {
            get { return _filterCommand; }
        }

        public ICommand ShowAllCommand
        {
            get { return _showAllCommand; }
        }

        public ICommand AcceptVisibleFieldsCommand
        {
            get { return _acceptVisibleFieldsCommand; }
        }

        public ICommand CancelVisibleFieldsCommand
        {
            get {return _cancelVisibleFieldsCommand;}
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Each injected list and manager is checked for null and throws ArgumentNullException
        /// naming the argument; servicesFacade goes to the base class. The commands are built once
        /// here, with the accept command async so it can reload routes.
        /// </summary>
        public RoutesViewModel(IServicesFacade             servicesFacade,
                               IServicesTypesList          servicesTypesList,
                               IVehicleTypesList           vehicleTypesList,
                               ISchedulesList              SchedulesList,
                               IVehiclesBarcodesManager    vehiclesBarcodesManager) : base(servicesFacade)
        {
            _servicesTypesList       = servicesTypesList       ?? throw new ArgumentNullException(nameof(servicesTypesList));
            _vehicleTypesList        = vehicleTypesList        ?? throw new ArgumentNullException(nameof(vehicleTypesList));
            _schedulesList           = SchedulesList           ?? throw new ArgumentNullException(nameof(SchedulesList));
            _vehiclesBarcodesManager = vehiclesBarcodesManager ?? throw new ArgumentNullException(nameof(vehiclesBarcodesManager));

            _pageSelectedCommand                = new MvxCommand<int>(OnPageSelected);
            _filterCommand                      = new MvxCommand(OnFilter);
            _showAllCommand                     = new MvxCommand(OnShowAll);
            _acceptVisibleFieldsCommand         = new MvxAsyncCommand(OnConfirmAcceptVisibleFields);
            _cancelVisibleFieldsCommand         = new MvxCommand(OnCancelVisibleFields);
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Appends this screen's options after the base ones; the OptionExtended entries send the
        /// selection to ProcessOptionCommand, and their active state is set later by string id in
        /// UpdateAvailableContextCommands.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var availableCommands = base.CreateProvidedContextCommands();

            availableCommands.Add(OPTION_BARCODE);
            availableCommands.Add(OPTION_SEARCH);
            availableCommands.Add(OPTION_ADVANCE);
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_ADD_EXTRA_FRANCHISE_ROUTE, TextSource.GetText(Constants.OPTIONBASE_ADD_EXTRA_FRANCHISE_ROUTE.ResourceKey), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_ADD_EXTRA_PLATFORM_ROUTE, TextSource.GetText(Constants.OPTIONBASE_ADD_EXTRA_PLATFORM_ROUTE.ResourceKey), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_ADDFRANCHISEVEHICLE, TextSource.GetText(Constants.OPTIONBASE_ADDFRANCHISEVEHICLE.ResourceKey), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_MARKSERVICESALLREAD, TextSource.GetText(Constants.OPTIONBASE_MARKSERVICESALLREAD.ResourceKey), ProcessOptionCommand));
            availableCommands.Add(new OptionExtended(Constants.OPTIONBASE_SHOWFIELDS, TextSource.GetText(Constants.OPTIONBASE_SHOWFIELDS.ResourceKey), ProcessOptionCommand));
           
            return availableCommands;
        }

        /// <summary>
        /// async void override: the base update, advance and mark-all-read options are set
        /// synchronously. The add-route options are set only after the profile parameter await
        /// finishes, so they keep their previous state until then.
        /// </summary>
        public override async void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Advance is usable only when the options menu is hidden and the current page has at
            // least one selected route.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o =>
            {
                o.IsActive = !IsMenuOptionsVisible && HasRoutesSelected;
            });

            // Mark all as read is enabled only while the menu is hidden and the current page
            // reports unread routes.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_MARKSERVICESALLREAD", o =>
            {
                o.IsActive = !IsMenuOptionsVisible && HasRoutesUnread;
            });

            // A missing ACCEPT_NEW_VEHICLE_ROUTE parameter counts as false; otherwise its Value
            // goes through Convert.ToBoolean, so a value of "True" enables both add-extra-route
            // options.
            var newVehicleRouteParameter = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParameterAsync(ProfileParameterEnum.ACCEPT_NEW_VEHICLE_ROUTE);
            var allowNewVehicleRoute = newVehicleRouteParameter != null ? Convert.ToBoolean(newVehicleRouteParameter.Value) : false;

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADD_EXTR_PLATFORM_ROUTE", o =>
            {
                // Both operands are bool, so the non-short-circuit & gives the same result as &&
                // would.
                o.IsActive = !IsMenuOptionsVisible & allowNewVehicleRoute;
            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADD_EXTRA_FRANCHISE_ROUTE", o =>
            {
                o.IsActive = !IsMenuOptionsVisible & allowNewVehicleRoute;
            });

            // Adding a franchise vehicle depends only on the menu being hidden, not on the profile
            // parameter.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADD_FRANCHISE_VEHICLE", o =>
            {
                o.IsActive = !IsMenuOptionsVisible;
            });
        }

        /// <summary>
        /// Cases that return true are fully handled here. Cases that break, and any unknown id,
        /// continue to base.ProcessOptionAsync, whose result is returned.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case "MENUITEMID_ADVANCE":
                    // Advance opens the first selected grouped route, choosing the franchise or
                    // platform detail screen from its ServiceTypeId; no license plate or user name
                    // is passed.
                    var route = CurrentManagementType.SelectedGroupedRoutes.First();
                    ShowRouteDetail(CurrentManagementType.SelectedGroupedRoutes.First(), route.ServiceTypeId == FRANCHISE_SERVICE_TYPE_ID);

                    break;

                case "MENUITEMID_SEARCH":
                    // The message carries this view model so the view can show the search UI; the
                    // analytics call runs after the publish completes.
                    await NotificationManager.PublishAsync(new NotificationShowRoutesSearchMessage(this));
                    await AnalyticsManager.SearchVehiclesEnteredAsync();

                    break;

                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute(null);

                    return true;

                case "MENUITEMID_ADD_EXTR_PLATFORM_ROUTE":
                    await this.NavigateAsync<ExtraRoutePlatformViewModel>();

                    return true;

                case "MENUITEMID_ADD_EXTRA_FRANCHISE_ROUTE":
                    await this.NavigateAsync<ExtraRouteFranchiseViewModel>();

                    return true;

                case "MENUITEMID_MARKSERVICESALLREAD":
                    // Guarded because no page is current when the initial management type matched
                    // neither page.
                    if (CurrentManagementType != null)
                    {
                        await CurrentManagementType.OnMarkAllItemsAsReadAsync();
                    }

                    return true;
                case "MENUITEMID_SHOWFIELDS":
                    await NotificationManager.PublishAsync(new NotificationShowRoutesVisibleFieldsMessage(this));

                    break;
                case "MENUITEMID_ADD_FRANCHISE_VEHICLE":
                    await this.NavigateAsync<AddVehicleEntryViewModel>();

                    break;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }
        
        /// <summary>
        /// Base initialization completes first; the route load then runs inside DoWorkAsync with
        /// the loading text as busy message.
        /// </summary>
        public override async Task Initialize()
        {
            // Trigger base logic
            await base.Initialize();

            // Exec async task to async load data
            await DoWorkAsync(InitializeAsync, TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Only the management type is taken from the parameter; the data itself is loaded later in
        /// InitializeAsync.
        /// </summary>
        public void Prepare(RoutesParameters parameter)
        {
            // Set logic parameters
            _initManagementType = parameter.ManagementType;
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Stored as the enum name, for example SHIPPING becomes "SHIPPING", which
            // ReloadFromBundle parses back with Enum.Parse.
            bundle.Data.Add("InitManagementType", _initManagementType.ToString());
            
            // Invoke base
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // Invoke base
            base.ReloadFromBundle(state);

            // Relies on the key written by SaveStateToBundle; the empty-string default is what
            // Enum.Parse receives if it is absent.
            _initManagementType = (RouteTypeEnum)Enum.Parse(typeof(RouteTypeEnum), state.GetValue("InitManagementType", ""));
        }

        /// <summary>
        /// Each time the view is shown, a handler is subscribed so that a schedules-changed
        /// notification reloads the route lists.
        /// </summary>
        protected override Task OnViewShownAsync()
        {
            // Listen for notification message for schedules changed
            SubscribeEvent<NotificationSchedulesChangedMessage>(OnSchedulesChangedAsync);

            // Invoke base
            return base.OnViewShownAsync();
        }

        /// <summary>
        /// Rebuilds all routes once, then gives each page only the routes with its own management
        /// type; the flow matches OnConfirmAcceptVisibleFields.
        /// </summary>
        private Task OnSchedulesChangedAsync(NotificationSchedulesChangedMessage msg)
        {
            return DoWorkAsync(async () =>
            {

                // Refresh data from route types
                var allRoutes = await LoadVehiclesAsync(false);

                foreach(var item in RoutesTypes)
                {
                    await item.RefreshList(allRoutes.Where(a => a.ManagementType == item.ManagementType));
                }
                

            }, TextSource.GetText("Message_Busy_Loading"));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Order matters here: the visible field lists are set before LoadVehiclesAsync because
        /// route construction reads SelectedRoutesVisibleFields. The pages are then built, and
        /// CurrentManagementType is set before CurrentPageIndex. Errors are logged and rethrown so
        /// the caller's DoWorkAsync sees them.
        /// </summary>
        private async Task InitializeAsync()
        {
            try
            {
                // Add visible fields for route controller only
                var newRoutesVisibleFieldsList = new List<RouteVisibleField>();
                var newRoutesVisibleField1     = new RouteVisibleField(RoutesVisibleFieldsEnum.VehicleTypeAndService, TextSource.GetText(RoutesVisibleFieldsEnum.VehicleTypeAndService.GetStringVal()));
                newRoutesVisibleFieldsList.Add(newRoutesVisibleField1);
                var newRoutesVisibleField2 = new RouteVisibleField(RoutesVisibleFieldsEnum.RealLatestHour, TextSource.GetText(RoutesVisibleFieldsEnum.RealLatestHour.GetStringValue()));
                newRoutesVisibleFieldsList.Add(newRoutesVisibleField2);
                RoutesVisibleFields = new ObservableCollection<RouteVisibleField>(newRoutesVisibleFieldsList);
                SelectedRoutesVisibleFields = new ObservableCollection<RouteVisibleField>();
                // Default selection is the first option, VehicleTypeAndService, so the first load
                // builds routes with that field on and the real latest hour off.
                SelectedRoutesVisibleFields.Add(RoutesVisibleFields.First());

                // Parse raw routes data
                var allRoutes = await LoadVehiclesAsync(false);

                List<RoutesTypeViewModel> managementTypes = new List<RoutesTypeViewModel>();

                // Configure route types and it's child view models
                managementTypes.Add(await RoutesTypeViewModel.GetNewInstanceAsync(this, RouteTypeEnum.DELIVERY, allRoutes.Where(a => a.ManagementType == RouteTypeEnum.DELIVERY), _schedulesList));
                managementTypes.Add(await RoutesTypeViewModel.GetNewInstanceAsync(this, RouteTypeEnum.SHIPPING, allRoutes.Where(a => a.ManagementType == RouteTypeEnum.SHIPPING), _schedulesList)); 

                // Update route types list
                RoutesTypes = new ObservableCollection<RoutesTypeViewModel>(managementTypes);

                // Init management type
                CurrentManagementType = RoutesTypes.SafeFirstOrDefault(a => a.ManagementType == _initManagementType);

                // Update current UI index
                CurrentPageIndex = RoutesTypes.IndexOf(RoutesTypes.SafeFirstOrDefault(a => a.ManagementType == _initManagementType));
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        /// <summary>
        /// The three lists are fetched one after another, and each schedule becomes one Route built
        /// with the current visible-field flags. The result keeps only routes entering within one
        /// day of today, and the context commands are refreshed before returning. Errors are logged
        /// and rethrown.
        /// </summary>
        private async Task<List<Route>> LoadVehiclesAsync(bool UseMokeddata)
        {
            try
            {
                // Build all Vehicles list
                List<Route> allRoutes = new List<Route>();
                var serviceTypes = await ServicesTypesList.GetServiceTypesAsync();
                var vehicleTypes = await VehicleTypesList.GetVehicleTypesAsync();
                var schedules    = await SchedulesList.GetSchedulesAsync();

                var visibleFieldVehicleTypeAndService = SelectedRoutesVisibleFields.Any(a => a.VisibleFieldType == RoutesVisibleFieldsEnum.VehicleTypeAndService);
                var visibleFieldRealLastHour = SelectedRoutesVisibleFields.Any(a => a.VisibleFieldType == RoutesVisibleFieldsEnum.RealLatestHour);
                foreach (var item in schedules)
                {
                    // The two flags are captured before the loop, so every route in one load is
                    // shaped by the same visible-field selection.
                    var route = item.GetRouteFromSchedule(serviceTypes,vehicleTypes, TextSource,visibleFieldVehicleTypeAndService,visibleFieldRealLastHour);

                    allRoutes.Add(route);
                }

                // Filter special vehicles like no arriving or today's dones
                allRoutes = allRoutes.Where(a => a.EnterDate.Date >= DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(-1) && a.EnterDate.Date <= DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Date.AddDays(1)).ToList();

                await UpdateAvailableContextCommandsAsync();

                return allRoutes;
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        /// <summary>
        /// async void back handler: after logging the toolbar action, it stays on this screen only
        /// when the profile's vehicle route type is DELIVERY or SHIPPING and the profile does not
        /// allow services; in every other case it goes to the main screen.
        /// </summary>
        protected override async void OnBack()
        {
            // Log analytics
            await AnalyticsManager.ToolbarItemAsync(this, "Back", await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());

            var profileParametersList = await ProfileParametersFactory.LoadAndGetInstanceAsync();

            // Get if user's profile allows options menu
            var userAllowsServices = await profileParametersList.UserProfileAllowsServicesAsync();
            var route = await profileParametersList.UserProfileAllowsVehiclesAsync();
            if (route == RouteTypeEnum.DELIVERY || route == RouteTypeEnum.SHIPPING)
            {
                // If allowed then return
                if (!userAllowsServices)
                {
                    return;
                }
            }
            // Go back to main
            OnGoToMain();
        }

        /// <summary>
        /// Re-evaluates the context command states under the loading indicator; the DoWorkAsync
        /// task isn't awaited, so the command returns at once.
        /// </summary>
        public void OnPageSelected(int pageIndex)
        {
            DoWorkAsync(async () =>
            {
                // Update available context commands
               await UpdateAvailableContextCommandsAsync();


            }, TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// The route travels to the detail screen as JSON. The management type picks entry
        /// (DELIVERY) or exit (any other type), and the franchise flag picks franchise or platform.
        /// For example, a SHIPPING route with ServiceTypeId 6 opens
        /// RouteFranchiseDetailsExitViewModel. Only the franchise screens receive the user name,
        /// and navigation isn't awaited.
        /// </summary>
        private void ShowRouteDetail(Route route, bool isServiceTypeFranchise, string licensePlate = "", string userName = "")
        {

            var serializedData = JsonConvert.SerializeObject(route);

            if (route.ManagementType == RouteTypeEnum.DELIVERY)
            {
                if (!isServiceTypeFranchise)
                {
                    this.NavigateAsync<RoutePlatformDetailsEntryViewModel, RoutePlatformDetailsEntryParameters>(new RoutePlatformDetailsEntryParameters() {vehicleLicensePlate = licensePlate, vehicleSerialize = serializedData});
                }
                else
                {
                    this.NavigateAsync<RouteFranchiseDetailsEntryViewModel, RouteFranchiseDetailsEntryParameters>(new RouteFranchiseDetailsEntryParameters() { vehicleLicensePlate = licensePlate, vehicleSerialize = serializedData, Username = userName });

                }
            }
            else
            {
                if (!isServiceTypeFranchise)
                {
                    this.NavigateAsync<RoutePlatformDetailsExitViewModel, RoutePlatformDetailsExitParameters>(new RoutePlatformDetailsExitParameters() { vehicleLicensePlate = licensePlate, vehicleSerialize = serializedData });
                }
                else
                {
                    this.NavigateAsync<RouteFranchiseDetailsExitViewModel, RouteFranchiseDetailsExitParameters>(new RouteFranchiseDetailsExitParameters() { vehicleLicensePlate = licensePlate, vehicleSerialize = serializedData, Username = userName });

                }
            }
        }

        #region Analytics

        /// <summary>
        /// Logs a view switch named after the current page's management type, for example
        /// "DELIVERY".
        /// </summary>
        private async Task LogPageChangeAsync()
        {
            await AnalyticsManager.ViewSwitchedAsync(this, await GetViewNameForAnalyticsAsync(), await GetHintForAnalyticsAsync());
        }

        protected override Task<string> GetViewNameForAnalyticsAsync()
        {
            // Reads CurrentManagementType directly, so it expects a current page to be set.
            return Task.FromResult(CurrentManagementType.ManagementType.ToString());
        }

        #endregion
        
        private void OnFilter()
        {
            // Guard skips filtering when CurrentPageIndex is -1 or no pages have been loaded yet.
            if (CurrentPageIndex >= 0 && RoutesTypes.Count > 0)
            {
                RoutesTypes[CurrentPageIndex].ApplyFilter();
            }
        }

        private void OnShowAll()
        {
            ClearFilter();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the current vehicle filter
        /// </summary>
        public void ClearFilter()
        {
            // The four filter values are reset synchronously, then the current page clears its
            // service filter inside DoWorkAsync without a busy message.
            FilterLicensePlateValue = string.Empty;
            FilterRouteValue        = string.Empty;
            FilterVehicleValue      = string.Empty;
            FilterServiceValue      = string.Empty;

            DoWorkAsync(async () =>
            {
                if (CurrentPageIndex >= 0 && !RoutesTypes.IsNullOrEmpty())
                {
                    await RoutesTypes[CurrentPageIndex].ClearServicesFilter();
                }
            });
        }

        /// <summary>
        /// Applying the visible fields needs a full rebuild, because the chosen fields only affect
        /// routes as LoadVehiclesAsync constructs them; each page then receives its own subset.
        /// </summary>
        private async Task OnConfirmAcceptVisibleFields()
        {
           
            await DoWorkAsync(async () =>
            {
                // Refresh data from route types
                var allRoutes = await LoadVehiclesAsync(false);

                foreach (var item in RoutesTypes)
                {
                    await item.RefreshList(allRoutes.Where(a => a.ManagementType == item.ManagementType));
                }

            }, TextSource.GetText("Message_Busy_Loading"));
        }

        private void OnCancelVisibleFields()
        {
            
        }

        /// <summary>
        /// Handles a scanned barcode by type: platform codes match on route code with plate-based
        /// tie-breaking, franchise codes open the first route-code match, and franchise-and-user
        /// codes match on both parts. A failed parse or any other type shows an invalid-barcode
        /// message, while empty text is ignored.
        /// </summary>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // Error checking
            if (barcodeText.IsNullOrEmpty())
            {
                return;
            }

            var barcodeParsed = await VehiclesBarcodesManager.ParseBarcodeAsync(barcodeText);
            var barcodeParsedResult = barcodeParsed;
            if ((barcodeParsedResult.Successful) && (barcodeParsedResult.Result.BarcodeType == VehicleBarcodeTypeEnum.Platform))
            {
                // Collects route-code matches from both pages, so a scan can open a route on a
                // page other than the one shown.
                List<Route> search = new List<Route>();
                foreach (var item in RoutesTypes)
                {
                    search.AddRange(item.GetRoutesByCode(barcodeParsedResult.Result.Route));
                }
                if (search.Count() == 0)
                {
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Label_Message_RouteProgrammedError")));
                    return;
                }
                else if (search.Count() == 1)
                {
                    var routeSearch = search.First();
                    // A single match opens directly, passing the scanned license plate on to the
                    // detail screen.
                    ShowRouteDetail(routeSearch, routeSearch.ServiceTypeId == FRANCHISE_SERVICE_TYPE_ID, barcodeParsedResult.Result.LicensePlate);

                }
                else if (search.Count() > 1)
                {
                    // Narrows several matches to those whose previous license plate equals the
                    // scanned plate; for example, three matches where two carry the scanned plate
                    // leave two candidates.
                    var filterSearch = search.Where(a => ((Route)a).PreviousLicensePlate == barcodeParsedResult.Result.LicensePlate).ToList();
                    if (filterSearch.Count() == 1)
                    {
                        var routeSearch = filterSearch.First();
                        ShowRouteDetail(routeSearch, routeSearch.ServiceTypeId == FRANCHISE_SERVICE_TYPE_ID, barcodeParsedResult.Result.LicensePlate);

                    }
                    else if (filterSearch.Count() > 0)
                    {
                        // Several routes with the scanned plate: the one with the earliest
                        // PredictedEnterDate is opened.
                        var routeSearch = filterSearch.OrderBy(a => ((Route)a).PredictedEnterDate).First();
                        ShowRouteDetail(routeSearch, routeSearch.ServiceTypeId == FRANCHISE_SERVICE_TYPE_ID, barcodeParsedResult.Result.LicensePlate);

                    }
                    else if (search.Count() > 0)
                    {
                        // No match carries the scanned plate as its previous plate, so the
                        // earliest predicted entry among all route-code matches is opened instead.
                        var routeSearch = search.OrderBy(a => ((Route)a).PredictedEnterDate).First();
                        ShowRouteDetail(routeSearch, routeSearch.ServiceTypeId == FRANCHISE_SERVICE_TYPE_ID, barcodeParsedResult.Result.LicensePlate);

                    }

                    else
                    {
                        await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Label_Message_InvalidRouteCode")));
                        return;
                    }
                    return;
                }

            }
            else if ((barcodeParsedResult.Successful) && (barcodeParsedResult.Result.BarcodeType == VehicleBarcodeTypeEnum.Franchise))
            {
                // Franchise codes also search both pages by route code.
                List<Route> search = new List<Route>();
                foreach (var item in RoutesTypes)
                {
                    search.AddRange(item.GetRoutesByCode(barcodeParsedResult.Result.Route));
                }
                if (search.Count() == 0)
                {
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Label_Message_RouteProgrammedError")));
                    return; 
                }
                if (search.Count() > 0)
                {
                    // Opens the first match without a license plate or user name.
                    var routeSearch = search.First();
                    ShowRouteDetail(routeSearch, routeSearch.ServiceTypeId == FRANCHISE_SERVICE_TYPE_ID);
                    return;                    

                }
                else
                {
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Label_Message_InvalidRouteCode")));
                    return;
                }
               

            }
            else if ((barcodeParsedResult.Successful) && (barcodeParsedResult.Result.BarcodeType == VehicleBarcodeTypeEnum.FranchiseAndUser))
            {
                // Takes the five characters after the first character of each field, so each field
                // must be at least six characters long; for example "ABCDEFG" gives "BCDEF".
                var franchise = barcodeParsedResult.Result.Franchise.Substring(1, 5);
                var user = barcodeParsedResult.Result.User.Substring(1, 5);

                // User name passed to the detail screen is the two five-character parts joined,
                // franchise part first.
                var username = franchise + user;

                List<Route> search = new List<Route>();
                foreach (var item in RoutesTypes)
                {
                    // Searches both pages for routes matching both extracted parts.
                    search.AddRange(item.GetRoutesByFranchiseAndUser(franchise, user));
                }
                if (search.Count() == 0)
                {
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Label_Message_FranchiseProgrammedError")));
                    return;
                }
                var routeSearch = search.First();
                // The franchise flag is forced to true whatever the route's ServiceTypeId, and the
                // combined user name is passed so the franchise detail screen receives it.
                ShowRouteDetail(routeSearch, true, "", username);                

            }
            else
            {
                // Reached when parsing fails or the parsed type is none of the three handled here.
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("ServiceAssignmentController_InvalidBarcode")));
            }
        }
        
        #endregion
    }
}
