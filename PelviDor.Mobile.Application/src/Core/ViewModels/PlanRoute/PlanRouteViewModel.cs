/*
 * Drives the route-planning page: it gathers planning options (service type, vehicle, start time,
 * late deliveries, unresolved addresses, starting place), gates the advance menu option on them,
 * and builds a route request. Initialize starts InitOperationsAsync, which fills the option lists
 * and defaults from configuration and the shared AllServices snapshot, then shows the view.
 * Choosing advance runs PlanRouteAsync, which validates GPS data and the daily limit and then
 * either navigates to service selection or builds a request. That request goes through
 * OnPlanRouteAsync, which plans the route and opens the confirm page. The fields _gpsInformation,
 * _startingPlaceValue and _routeStartTime carry state between these steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Messages.OneWay;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.Navigation;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Plugins.GpsStatus.Core;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
	public class PlanRouteViewModel : PelviDorViewModel
	{

		/// <summary>
		/// Token handed to RoutePlannerService.PlanRouteAsync; it always comes from
		/// _cancellationTokenSource, which OnPlanRouteAsync replaces on every call.
		/// </summary>
		CancellationToken _cancellationToken;
		CancellationTokenSource _cancellationTokenSource;
		/// <summary>
		/// Starting position for the request and the confirm page. InitOperationsAsync copies it
		/// from GpsManager.CurrentInfo, and SetPickedPlaceAsync overwrites its coordinates with a
		/// picked place.
		/// </summary>
		GpsInformation _gpsInformation;
		double _seletedLatitude;
		double _seletedLongitude;
		/// <summary>
		/// Route start used for the confirm page times. PlanRouteAsync must set it before calling
		/// OnPlanRouteAsync, which only reads it.
		/// </summary>
		DateTime _routeStartTime;

		MvxNotifyTask _initOperationsTaskNotifier;
		/// <summary>
		/// Wraps InitOperationsAsync so the view can bind to its running, completed or faulted
		/// state.
		/// </summary>
		public MvxNotifyTask InitOperationsTaskNotifier { get => _initOperationsTaskNotifier; private set => SetProperty(ref _initOperationsTaskNotifier, value); }
		public override string PageTitle => TextSource.GetText("Label_PageTitle_PlanRoute");

		string _subTitle;
		public string SubTitle
		{
			get { return _subTitle; }
			set { _subTitle = value; RaisePropertyChanged(() => SubTitle); }
		}


		bool _allowUnsolvedDirectionsOption;
		public bool AllowUnsolvedDirectionsOption
		{
			get { return _allowUnsolvedDirectionsOption; }
			set { _allowUnsolvedDirectionsOption = value; RaisePropertyChanged(() => AllowUnsolvedDirectionsOption); }
		}


		bool _doNotAllowUnsolvedDirections;
		public bool DoNotAllowUnsolvedDirections
		{
			get { return _doNotAllowUnsolvedDirections; }
			set { _doNotAllowUnsolvedDirections = value; RaisePropertyChanged(() => DoNotAllowUnsolvedDirections); }
		}

		bool _allowErrorInformationNotAllowUnsolvedDirections = true;
		public bool AllowErrorInformationNotAllowUnsolvedDirections
		{
			get { return _allowErrorInformationNotAllowUnsolvedDirections; }
			set { _allowErrorInformationNotAllowUnsolvedDirections = value; RaisePropertyChanged(() => AllowErrorInformationNotAllowUnsolvedDirections); }
		}


		string _unsolvedDirectionsDescription;
		public string UnsolvedDirectionsDescription
		{
			get { return _unsolvedDirectionsDescription; }
			set { _unsolvedDirectionsDescription = value; RaisePropertyChanged(() => UnsolvedDirectionsDescription); }
		}

		bool _allowLateDeliveriesOption;
		public bool AllowLateDeliveriesOption
		{
			get { return _allowLateDeliveriesOption; }
			set { _allowLateDeliveriesOption = value; RaisePropertyChanged(() => AllowLateDeliveriesOption); }
		}

		bool _allowLateDeliveries;
		public bool AllowLateDeliveries
		{
			get { return _allowLateDeliveries; }
			set { _allowLateDeliveries = value; RaisePropertyChanged(() => AllowLateDeliveries); }
		}

		/// <summary>
		/// Returns a non-null message only while AllowLateDeliveries is false; the attribute ties
		/// its refresh to that property.
		/// </summary>
		[DependsOn(nameof(AllowLateDeliveries), false)]
		public string AllowLateDeliveriesErrorMessage
		{
			get
			{
				if (!AllowLateDeliveries)
				{
					return "###";
				}
				else
				{
					return null;
				}
			}
		}

		bool _allowErrorInformationAllowLateDeliveries = true;
		public bool AllowErrorInformationAllowLateDeliveries
		{
			get { return _allowErrorInformationAllowLateDeliveries; }
			set { _allowErrorInformationAllowLateDeliveries = value; RaisePropertyChanged(() => AllowErrorInformationAllowLateDeliveries); }
		}

		/// <summary>
		/// Filled by InitOperationsAsync with four entries in a fixed order; the first,
		/// DeliveriesAndPickings, is the default that both InitOperationsAsync and
		/// UpdateVAluesAsync select.
		/// </summary>
		ObservableCollection<KeyValuePair<PlanRoutesServicesTypesEnum, string>> _servicesTypes;
		public ObservableCollection<KeyValuePair<PlanRoutesServicesTypesEnum, string>> ServicesTypes
		{
			get { return _servicesTypes; }
			set { _servicesTypes = value; RaisePropertyChanged(() => ServicesTypes); }
		}

		KeyValuePair<PlanRoutesServicesTypesEnum, string> _selectedServicesTypes;
		public KeyValuePair<PlanRoutesServicesTypesEnum, string> SelectedServicesTypes
		{
			get { return _selectedServicesTypes; }
			set { _selectedServicesTypes = value; RaisePropertyChanged(() => SelectedServicesTypes); }
		}

		/// <summary>
		/// Holds the five vehicle choices; the configured vehicle type id must match one of these
		/// keys, or First throws when selecting it.
		/// </summary>
		ObservableCollection<KeyValuePair<PlannedRouteVehicleTypeEnum, string>> _vehicleTypes;
		public ObservableCollection<KeyValuePair<PlannedRouteVehicleTypeEnum, string>> VehicleTypes
		{
			get { return _vehicleTypes; }
			set { _vehicleTypes = value; RaisePropertyChanged(() => VehicleTypes); }
		}

		KeyValuePair<PlannedRouteVehicleTypeEnum, string> _selectedVehicleTypes;
		public KeyValuePair<PlannedRouteVehicleTypeEnum, string> SelectedVehicleTypes
		{
			get { return _selectedVehicleTypes; }
			set { _selectedVehicleTypes = value; RaisePropertyChanged(() => SelectedVehicleTypes); }
		}

		/// <summary>
		/// Display text built as the start label, a space and the time as HH:mm. PlanRouteAsync
		/// strips the label back out to parse the time, so both places must use the same label key.
		/// </summary>
		string _startTime;
		public string StartTime
		{
			get { return _startTime; }
			set { _startTime = value; RaisePropertyChanged(() => StartTime); }
		}

		bool _allowAddNewDeliveriesToCurrentRoute;
		public bool AllowAddNewDeliveriesToCurrentRoute
		{
			get { return _allowAddNewDeliveriesToCurrentRoute; }
			set { _allowAddNewDeliveriesToCurrentRoute = value; RaisePropertyChanged(() => AllowAddNewDeliveriesToCurrentRoute); }
		}

		bool _allowAddNewPickingsToCurrentRoute;
		public bool AllowAddNewPickingsToCurrentRoute
		{
			get { return _allowAddNewPickingsToCurrentRoute; }
			set { _allowAddNewPickingsToCurrentRoute = value; RaisePropertyChanged(() => AllowAddNewPickingsToCurrentRoute); }
		}

		bool _addNewPickings;
		public bool AddNewPickings
		{
			get { return _addNewPickings; }
			set { _addNewPickings = value; RaisePropertyChanged(() => AddNewPickings); }
		}

		bool _addNewDeliveries;
		public bool AddNewDeliveries
		{
			get { return _addNewDeliveries; }
			set { _addNewDeliveries = value; RaisePropertyChanged(() => AddNewDeliveries); }
		}
		/// <summary>
		/// Starts true and only turns false while AddNewDeliveries or AddNewPickings is set, as
		/// decided in UpdateVAluesAsync.
		/// </summary>
		bool _newServicesDisabled = true;
		public bool NewServicesDisabled
		
		{
			get { return _newServicesDisabled; }
			set { _newServicesDisabled = value; RaisePropertyChanged(() => NewServicesDisabled); }
		}
		string _startingPosition;
		public string StartingPosition
		
		{
			get { return _startingPosition; }
			set { _startingPosition = value; RaisePropertyChanged(() => StartingPosition); }
		}

		bool _startingPositionEnabled = true;
		public bool StartingPositionEnabled
		{
			get { return _startingPositionEnabled; }
			set { _startingPositionEnabled = value; RaisePropertyChanged(() => StartingPositionEnabled); }
		}

		public String GoogleApiKey { get; set; }
		public String CountryCode { get; set; }

		bool _viewVisible = false;
		/// <summary>
		/// Raises a change only when the value differs; InitOperationsAsync sets it true as its
		/// last step, after all options are loaded.
		/// </summary>
		public bool ViewVisible
		{
			get => _viewVisible;
			set
			{
				if (_viewVisible != value)
				{
					_viewVisible = value;
					RaisePropertyChanged(() => ViewVisible);
				}
			}
		}
		string _planRouteBusyMessage;
		/// <summary>
		/// Raises a change only on a real change; PlanRouteAsync clears it in its finally block, so
		/// any early return also resets it.
		/// </summary>
		public string PlanRouteBusyMessage
		{
			get => _planRouteBusyMessage;
			set
			{
				if (_planRouteBusyMessage != value)
				{
					_planRouteBusyMessage = value;
					RaisePropertyChanged(() => PlanRouteBusyMessage);
				}
			}
		}
		private int _busyCount;
		public bool IsPlanRoutBusy { get => _busyCount > 0; }



		/// <summary>
		/// Starting place text sent with the request and to the next pages. It stays empty unless
		/// the starting position parameter is enabled or a place is picked.
		/// </summary>
		private String _startingPlaceValue = "";
		/// <summary>
		/// Resolves the planner from the IoC container on first use and caches it in a static
		/// field, so every instance of this view model shares one planner.
		/// </summary>
		protected IRoutePlannerService RoutePlannerService => _routePlannerService ?? (_routePlannerService = Mvx.IoCProvider.Resolve<IRoutePlannerService>());

		public ICommand ResolveDirectionsCommand { get => _resolveDirectionsCommand; }
		public ICommand AllowLateDeliveriesErrorCommand { get => _allowLateDeliveriesErrorCommand; }
		public ICommand ChangeStartingPointCommand { get => _changeStartingPointCommand; }

		private static IRoutePlannerService _routePlannerService;
		private readonly ICommand _resolveDirectionsCommand;
		private readonly ICommand _allowLateDeliveriesErrorCommand;
		private readonly ICommand _changeStartingPointCommand;

		/// <summary>
		/// The three commands are created once here and exposed through read-only properties.
		/// </summary>
		public PlanRouteViewModel(IServicesFacade servicesFacade)
			: base(servicesFacade)
		{
			_resolveDirectionsCommand = new MvxAsyncCommand(OnShowResolveDirections);
			_allowLateDeliveriesErrorCommand = new MvxAsyncCommand(OnAllowLateDeliveriesError);
			_changeStartingPointCommand = new MvxAsyncCommand(OnChangeStartingPoint);
		}

		protected override IList<JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces.IOption> CreateProvidedContextCommands()
		{
			var providedOptions = base.CreateProvidedContextCommands();

			// Adds the advance option, whose active state UpdateAvailableContextCommands sets
			// under the id MENUITEMID_ADVANCE.
			providedOptions.Add(OPTION_ADVANCE);

			return providedOptions;
		}

		/// <summary>
		/// Advance is enabled by default. If the unresolved-addresses option is shown,
		/// DoNotAllowUnsolvedDirections must be set. If the late-deliveries option is shown as
		/// well, AllowLateDeliveries must be set too. Setting either add-new flag overrides both
		/// checks. Example: unresolved option shown with DoNotAllowUnsolvedDirections false gives
		/// false, but AddNewPickings true turns it back to true.
		/// </summary>
		public override void UpdateAvailableContextCommands()
		{
			base.UpdateAvailableContextCommands();

			bool canAdvance = true;

			if (AllowUnsolvedDirectionsOption)
			{
				canAdvance = DoNotAllowUnsolvedDirections;
			}

			if (AllowLateDeliveriesOption && canAdvance)
			{
				canAdvance = AllowLateDeliveries;
			}

			if (AddNewDeliveries || AddNewPickings)
			{
				canAdvance = true;
			}
			// The option is also inactive while the menu options are visible, whatever canAdvance
			// is.
			AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o => o.IsActive = !IsMenuOptionsVisible && canAdvance);
		}

		public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
		{
			switch (selectedOptionId)
			{
				// Advance runs the planning flow and reports the option as handled; other ids fall
				// through to the base class.
				case "MENUITEMID_ADVANCE":
					await PlanRouteAsync();
					return true;

				default:
					return await base.ProcessOptionAsync(selectedOptionId);
			}
		}

		/// <summary>
		/// Processes the option first, then hides the upper-right contextual menu unless the
		/// context carries the multipage tag.
		/// </summary>
		public async override void OnProcessOption(string selectedOptionId)
		{
			await ProcessOptionAsync(selectedOptionId).ConfigureAwait(true);

			if (HideMainContextualMenuOnProcessOption && !ApplicationContextService.ValidateTag(JalvaNex.Libraries.Core.CommonConstants.TAG_MULTIPAGE))
			{
				await NotificationManager.PublishAsync(new NotificationHideContextualMenuMessage(this, JalvaNex.Libraries.Core.Services.ApplicationContext.Model.ContextualMenuTypeEnum.UpperRight), "DEFAULT").ConfigureAwait(true);
			}
		}

		public async override Task Initialize()
		{
			await base.Initialize().ConfigureAwait(true);

			// Starts loading without awaiting it, so Initialize returns before the options are
			// filled; failures go to InitOperationsAsyncException.
			InitOperationsTaskNotifier = MvxNotifyTask.Create(() => InitOperationsAsync(), ex => InitOperationsAsyncException(ex));			
		}

		private async Task InitOperationsAsync()
		{
			AllServices allServices = await AllServices.Instance.ConfigureAwait(true);

			// Subtitle shows the total service count and the count of service addresses, in that
			// order.
			SubTitle = string.Format(TextSource.GetText("Label_ItemPlanRoutes_SubTitle"), allServices.CountServices(), allServices.CountServicesDirections());


			// A positive count of documented services whose addresses still need resolving shows
			// the unresolved-addresses option; zero hides it.
			var nDirections = allServices.CountDocumentedServicesToResolveDirections();
			AllowUnsolvedDirectionsOption = nDirections > 0;


			UnsolvedDirectionsDescription = string.Format(TextSource.GetText("Label_Item_PlanRoute_NotAllowAddressesUnsolved"), nDirections);

			// The late-deliveries option is shown only when some service is overdue.
			AllowLateDeliveriesOption = allServices.HasServicesOverdueWoIncidence();

			// preload with default services types: all
			ServicesTypes = new ObservableCollection<KeyValuePair<PlanRoutesServicesTypesEnum, string>>();
			ServicesTypes.Add(new KeyValuePair<PlanRoutesServicesTypesEnum, string>(PlanRoutesServicesTypesEnum.DeliveriesAndPickings, TextSource.GetText("Label_ItemPlanRoute_ServiceType_DeliveriesAndPickings")));
			ServicesTypes.Add(new KeyValuePair<PlanRoutesServicesTypesEnum, string>(PlanRoutesServicesTypesEnum.Deliveries, TextSource.GetText("Label_ItemPlanRoute_ServiceType_OnlyDeliveries")));
			ServicesTypes.Add(new KeyValuePair<PlanRoutesServicesTypesEnum, string>(PlanRoutesServicesTypesEnum.Pickings, TextSource.GetText("Label_ItemPlanRoute_ServiceType_OnlyPickings")));
			ServicesTypes.Add(new KeyValuePair<PlanRoutesServicesTypesEnum, string>(PlanRoutesServicesTypesEnum.SelectServices, TextSource.GetText("Label_ItemPlanRoute_ServiceType_SelectServices")));
			SelectedServicesTypes = ServicesTypes.First();

			VehicleTypes = new ObservableCollection<KeyValuePair<PlannedRouteVehicleTypeEnum, string>>();
			VehicleTypes.Add(new KeyValuePair<PlannedRouteVehicleTypeEnum, string>(PlannedRouteVehicleTypeEnum.Van, TextSource.GetText("Label_item_PlanRouteVehicleTypeVan")));
			VehicleTypes.Add(new KeyValuePair<PlannedRouteVehicleTypeEnum, string>(PlannedRouteVehicleTypeEnum.Car, TextSource.GetText("Label_item_PlanRouteVehicleTypeCar")));
			VehicleTypes.Add(new KeyValuePair<PlannedRouteVehicleTypeEnum, string>(PlannedRouteVehicleTypeEnum.Moto, TextSource.GetText("Label_item_PlanRouteVehicleTypeMoto")));
			VehicleTypes.Add(new KeyValuePair<PlannedRouteVehicleTypeEnum, string>(PlannedRouteVehicleTypeEnum.Foot, TextSource.GetText("Label_item_PlanRouteVehicleTypeFoot")));
			VehicleTypes.Add(new KeyValuePair<PlannedRouteVehicleTypeEnum, string>(PlannedRouteVehicleTypeEnum.Bike, TextSource.GetText("Label_item_PlanRouteVehicleTypeBike")));


			var selectVehicleType = await GeneralConfiguration.GetCurrentPlanRouteVehicleTypeAsync().ConfigureAwait(false);
			// Throws if the configured vehicle type id matches none of the five keys added above.
			SelectedVehicleTypes = VehicleTypes.First(a => a.Key == selectVehicleType.Id);

			var selectStartTime = await GeneralConfiguration.GetConfigurationValueAsync(Mobile.Libraries.Interfaces.Configuration.ConfigurationTypeEnum.DefaultStartTime).ConfigureAwait(false);
			
			// Only the hour and minute of the configured default are kept. For example, a value
			// parsed as 7:05 gives the label followed by 07:05.
			StartTime = String.Format("{0} {1:00}:{2:00}", TextSource.GetText("Label_Item_Start"), Convert.ToDateTime(selectStartTime).Hour, Convert.ToDateTime(selectStartTime).Minute);

			// The add-new options can only become available when stops already exist. Each is true
			// only if services of that kind arrived after the existing route was created.
			if (await RoutePlannerService.StopsExistAsync().ConfigureAwait(true))
			{
				var lastDate = await RoutePlannerService.GetCreationDateAsync().ConfigureAwait(true);
				AllowAddNewDeliveriesToCurrentRoute = allServices.HasNewDeliveriesSinceDatetime(lastDate);
				AllowAddNewPickingsToCurrentRoute = allServices.HasNewPickingsSinceDatetime(lastDate);
			}

			// Refreshes the advance option now that the flags it depends on are loaded.
			await UpdateOptionsAsync().ConfigureAwait(true);

			// When the starting point parameter is on, the start defaults to the current position
			// label. The API key and country code are loaded only in that case.
			var startingPositionEnabled = await GetParameterAsync(Mobile.Business.Entities.Common.ParametersEnum.SOLVE_DIRECTIONS_STARTING_POINT, false).ConfigureAwait(true);
			StartingPositionEnabled = startingPositionEnabled;
			if (StartingPositionEnabled)
			{
				this._startingPlaceValue = TextSource.GetText("Label_Item_ActualPosition");
				this.StartingPosition = string.Format(TextSource.GetText("Label_Item_StartingPlace"), TextSource.GetText("Label_Item_ActualPosition"));
				GoogleApiKey = await ParametersManagerFactory.GetParamAsync<String>(Mobile.Business.Entities.Common.ParametersEnum.GOOGLE_API_KEY).ConfigureAwait(true);
				CountryCode = await ParametersManagerFactory.GetParamAsync<String>(Mobile.Business.Entities.Common.ParametersEnum.COUNTRY_CODE).ConfigureAwait(true);
			}

			_gpsInformation = GpsManager.CurrentInfo;

			this.ViewVisible = true;
		}

		private void InitOperationsAsyncException(Exception exception)
		{
		}

		/// <summary>
		/// Sends the ids of services still needing address resolution as a JSON string, and marks
		/// the navigation as coming from this page.
		/// </summary>
		private async Task OnShowResolveDirections()
		{
			List<string> servicesIds = (await AllServices.Instance).GetServicesToResolveDirectionsIds();

			var servicesIdsJson = JsonConverter.SerializeObject(servicesIds);

			await this.NavigateAsync<SolveDirectionsViewModel, SolveDirectionsParameters>(new SolveDirectionsParameters
			{
				ServicesIds = servicesIdsJson,
				NavigateFromPlanRoute = true, 
			}).ConfigureAwait(false);
		}

		private async Task OnAllowLateDeliveriesError()
		{
			await NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Label_Item_LateDeliveryLeaveInFranchise"), JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Longest).ConfigureAwait(true);
		}

		private async Task OnChangeStartingPoint()
		{
			await NotificationManager.PublishAsync(new NotificationSolveAddressPickPlaceMessage(this));
		}

		/// <summary>
		/// Runs the checks in order and stops at the first that applies: invalid GPS data, then an
		/// expired daily limit (showing the configured limit), then the select-services choice,
		/// which hands all options to the next page. After that, either the existing route is
		/// extended or a new request is built.
		/// </summary>
		private async Task PlanRouteAsync()
		{

			try
			{
				if (await this.HasInvalidGpsInfoAsync(_gpsInformation, NotificationManager, TextSource).ConfigureAwait(true)) // si no date/time ni lat/lon no procedemos
				{
					return;
				}

				if (await RoutePlannerService.IsDailyLimitExpiredAsync().ConfigureAwait(false))
				{
					var value = await GetParameterAsync(Mobile.Business.Entities.Common.ParametersEnum.DAILY_LIMIT_PLAN_ROUTE, 0).ConfigureAwait(false);
					await NotificationManager.PublishErrorNotificationAsync((string.Format(TextSource.GetText("Message_Error_DailyLimitPlanRoute"), value)), JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Alert).ConfigureAwait(true);
					return;
				}

				if (SelectedServicesTypes.Key == PlanRoutesServicesTypesEnum.SelectServices)
				{
					await this.NavigateAsync<PlanRouteSelectServicesViewModel, PlanRouteSelectServicesParameters>(new PlanRouteSelectServicesParameters
					{
						AllowLateDeliveries = AllowLateDeliveries,
						SelectedVehicleTypes = SelectedVehicleTypes,
						StartTime = StartTime,
						SelectedServicesTypes = SelectedServicesTypes,
						StartingPlace = _startingPlaceValue,
						StartingPosition = _gpsInformation
					}).ConfigureAwait(false);

					return;
				}

				// With an add-new flag set, the stored request for the existing route is reused.
				// Nothing happens if the planner returns none.
				if (AddNewDeliveries || AddNewPickings)
				{
					PlanRouteRequest existingPlanRouteRequest = await RoutePlannerService.GetExistingPlanRouteRequest(AddNewDeliveries, AddNewPickings).ConfigureAwait(false);
					if (existingPlanRouteRequest != null)
					{
						// Starts at the later of the stored start and the current time, tagged
						// UTC. For example, a stored 07:00 with the current time 09:15 gives
						// 09:15.
						_routeStartTime = new DateTime(Math.Max(existingPlanRouteRequest.StartTime.Ticks, DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Ticks), DateTimeKind.Utc);
						await OnPlanRouteAsync(existingPlanRouteRequest).ConfigureAwait(true);
					}
				}
				else
				{
					this.PlanRouteBusyMessage = "teste";
					
					// Maps the service type, builds the request and plans the route on a
					// thread-pool thread; PlanRouteAsync awaits it before clearing the busy
					// message.
					await Task.Run(async () => {
						ServiceTypeEnum? serviceTypeEnum;
						switch (SelectedServicesTypes.Key)
						{
							case PlanRoutesServicesTypesEnum.Deliveries:
								serviceTypeEnum = ServiceTypeEnum.Delivery;
								break;

							case PlanRoutesServicesTypesEnum.DeliveriesAndPickings:
								serviceTypeEnum = ServiceTypeEnum.Delivery | ServiceTypeEnum.Picking;
								break;

							case PlanRoutesServicesTypesEnum.Pickings:
								serviceTypeEnum = ServiceTypeEnum.Picking;
								break;

							// Any other key gives null; SelectServices never reaches this point
							// because PlanRouteAsync returned after navigating.
							default:
								serviceTypeEnum = null;
								break;
						}

						// Removing the label leaves only the time text, which Convert.ToDateTime
						// parses as that time on the current date.
						var routeStartTime = StartTime.Replace(TextSource.GetText("Label_Item_Start"), "");
						var initTime = Convert.ToDateTime(routeStartTime);

						// A start time already in the past is raised to now. For example, 08:30
						// chosen at 10:00 starts at 10:00, while 11:00 is kept. The result is
						// tagged UTC in both branches.
						if (Convert.ToDateTime(routeStartTime).Ticks >= DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Ticks)
						{
							_routeStartTime = new DateTime(Convert.ToDateTime(routeStartTime).Ticks, DateTimeKind.Utc);
						}
						else
						{
							_routeStartTime = new DateTime(DateTimeExtensions.GetCurrentDateTime(DateTime.Now).Ticks, DateTimeKind.Utc);
						}
						


						PlanRouteRequest request = new PlanRouteRequest(AllowLateDeliveries, SelectedVehicleTypes.Key, _routeStartTime, _gpsInformation, _startingPlaceValue, null, serviceTypeEnum);

						_cancellationTokenSource = new CancellationTokenSource();
						_cancellationToken = _cancellationTokenSource.Token;

						await OnPlanRouteAsync(request).ConfigureAwait(true);
					});




					
				}

			}
			finally
			{
				PlanRouteBusyMessage = string.Empty;
			}
		}

		/// <summary>
		/// A route is planned only when it does not exceed the location limit. The limit is checked
		/// only when the MAX_LOCATIONS_PER_REQUEST parameter exists; if it is exceeded, an alert
		/// shows the limit and nothing is planned.
		/// </summary>
		private async Task OnPlanRouteAsync(PlanRouteRequest request)
		{

			_cancellationTokenSource = new CancellationTokenSource();
			_cancellationToken = _cancellationTokenSource.Token;

			var maxLocationsPerRequestExists = await ParameterExistsAsync(Mobile.Business.Entities.Common.ParametersEnum.MAX_LOCATIONS_PER_REQUEST);
			var exceedsMaxLocations = false;
			if (maxLocationsPerRequestExists)
				exceedsMaxLocations = await RoutePlannerService.RequestExceedsMaxLocations(request);

			if (exceedsMaxLocations)
			{
				int value = await GetParameterAsync(Mobile.Business.Entities.Common.ParametersEnum.MAX_LOCATIONS_PER_REQUEST, 0);
				await NotificationManager.PublishInfoNotificationAsync(string.Format(TextSource.GetText("Message_Error_MaxLocationPerRequest"), value), JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Alert).ConfigureAwait(true);
				return;
			}

			// Item1 reports success and Item3 holds the planned route, whose Minutes value sets
			// the finish time.
			var resultRoute = await RoutePlannerService.PlanRouteAsync(request, _cancellationToken).ConfigureAwait(true);
			if (resultRoute.Item1)
			{
				string plannedRouteSerialized = JsonConverter.SerializeObject(resultRoute.Item3);

				// Finish time is the start plus the route minutes. For example, 09:15 plus 130
				// minutes gives 11:25; both times are sent as HH:mm.
				var streetEndTime = _routeStartTime.AddMinutes(resultRoute.Item3.Minutes);

				PlanRouteBusyMessage = string.Empty;
				await this.NavigateAsync<ConfirmRouteViewModel, ConfirmRouteParameters>(new ConfirmRouteParameters
				{
					PlannedRouteSerialized = plannedRouteSerialized,
					StartTime = _routeStartTime.ToString("HH:mm"),
					FinishTime = streetEndTime.ToString("HH:mm"),
					StartingPlace = _startingPlaceValue,
					StartingPlaceLatitude = _gpsInformation.Latitude.DecimalDegrees,
					StartingPlaceLongitude = _gpsInformation.Longitude.DecimalDegrees,
				}).ConfigureAwait(false);
			}
			else
			{
				await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_RouteNotPlanned"), JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Alert).ConfigureAwait(true);
			}
		}
		/// <summary>
		/// Cancels the token of the most recent planning run. Before any run the source is null and
		/// the call does nothing.
		/// </summary>
		public void CancelPlanRouteExecution()
		{
			_cancellationTokenSource?.Cancel();
			
		}

		/// <summary>
		/// Only refreshes the advance option; the attributes name the two properties whose changes
		/// it follows.
		/// </summary>
		[DependsOn(nameof(DoNotAllowUnsolvedDirections), false)]
		[DependsOn(nameof(AllowLateDeliveries), false)]
		async Task UpdateOptionsAsync()
		{
			await UpdateAvailableContextCommandsAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Carries attributes naming the two add-new flags. When either flag is set, it clears the
		/// unresolved and late-delivery choices and hides their error information. It also resets
		/// service type, vehicle and start time to their defaults, so a request reusing the
		/// existing route is not mixed with new choices. When both flags are off, the error
		/// information shows again.
		/// </summary>
		[DependsOn(nameof(AddNewDeliveries), false)]
		[DependsOn(nameof(AddNewPickings), false)]
		async Task UpdateVAluesAsync()
		{
			if (AddNewPickings || AddNewDeliveries)
			{
				NewServicesDisabled = false;

				DoNotAllowUnsolvedDirections = false;
				AllowErrorInformationNotAllowUnsolvedDirections = false;
				AllowLateDeliveries = false;
				AllowErrorInformationAllowLateDeliveries = false;

				SelectedServicesTypes = ServicesTypes.First();
				var selectVehicleType = await GeneralConfiguration.GetCurrentPlanRouteVehicleTypeAsync().ConfigureAwait(false);
				SelectedVehicleTypes = VehicleTypes.First(a => a.Key == selectVehicleType.Id);
				var selectStartTime = await GeneralConfiguration.GetConfigurationValueAsync(Mobile.Libraries.Interfaces.Configuration.ConfigurationTypeEnum.DefaultStartTime).ConfigureAwait(false);
				StartTime = String.Format("{0} {1:00}:{2:00}", TextSource.GetText("Label_Item_Start"), Convert.ToDateTime(selectStartTime).Hour, Convert.ToDateTime(selectStartTime).Minute);
			}
			else
			{
				NewServicesDisabled = true;
				AllowErrorInformationNotAllowUnsolvedDirections = true;
				AllowErrorInformationAllowLateDeliveries = true;
			}
			// Both branches end by recomputing the advance option, where either add-new flag
			// forces it active.
			await UpdateOptionsAsync().ConfigureAwait(true);
		}

		/// <summary>
		/// Replaces the starting coordinates with the picked place and shows its formatted address.
		/// PlanRouteAsync and OnPlanRouteAsync then send these instead of the device position.
		/// </summary>
		public async Task SetPickedPlaceAsync(double latitude, double longitude, string addressFormatted)
		{
			_gpsInformation.Latitude = new GpsCoordinate { DecimalDegrees = latitude };
			_gpsInformation.Longitude = new GpsCoordinate { DecimalDegrees = longitude };

			this._startingPlaceValue = addressFormatted;
			this.StartingPosition = string.Format(TextSource.GetText("Label_Item_StartingPlace"), addressFormatted);
		}

	}
}
