/*
 * Lets the user pick which services go into a route plan and then requests the plan. MvvmCross
 * hands route settings to Prepare, and Initialize builds the list of service group types and loads
 * the stops. The user can select services one by one, by scanning barcodes, or by confirming a set
 * of group types, which rebuilds SelectedServices from GroupedServices. The advance menu option is
 * enabled only while at least one service is selected, and it sends the settings and the selected
 * service numbers to RoutePlannerService. A successful plan leads to the confirmation screen.
 */
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Main;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Business.Logic.Common;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
    public class PlanRouteSelectServicesViewModel : PlannedRouteBaseViewModel,
        IMvxViewModel<PlanRouteSelectServicesParameters>
    {
        #region Attributes

        /// <summary>
        /// Route settings copied from the navigation parameter in Prepare and read only when the
        /// plan request is built.
        /// </summary>
        private bool _AllowLateDeliveries;
        /// <summary>
        /// Token taken from the source that is created anew for each planning run.
        /// </summary>
        private CancellationToken _cancellationToken;
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Group types the user has ticked, read by OnConfirmServiceGrouptypes to decide which
        /// services to select.
        /// </summary>
        private ObservableCollection<ServiceGroupTypes> _selectedServicesGroupTypes =
            new ObservableCollection<ServiceGroupTypes>();

        private KeyValuePair<PlannedRouteVehicleTypeEnum, string> _selectedVehicleTypes;
        private string _startTime;

        private KeyValuePair<PlanRoutesServicesTypesEnum, string> _selectedServicesTypes;
        private string _startingPlace;

        private string _subTitle;

        private ObservableCollection<ServiceGroupTypes> _serviceGroupTypes;
        private bool _allowAddNewDeliveriesToCurrentRoute;
        private bool _allowAddNewPickingsToCurrentRoute;
        /// <summary>
        /// Creation time of the existing route, set in Initialize only when stops already exist. It
        /// otherwise stays at MinValue, and the two new-since-creation flags are never set to true.
        /// </summary>
        private DateTime _routeCreationDate = DateTime.MinValue;

        /// <summary>
        /// Built once per type from the enum's attribute key/value pairs: entries with an empty key
        /// are dropped and each value is cast back to ServicesGroupTypesEnum, giving a lookup from
        /// attribute string to group type.
        /// </summary>
        private static Dictionary<string, ServicesGroupTypesEnum> ServicesGroupsValueKey =
            ((Enum)ServicesGroupTypesEnum.None)
                .GetAttributeValueKeyDictionary()
                .Where(kvp => !kvp.Key.IsNullOrEmpty())
                .ToDictionary(kvp => kvp.Key, kvp => (ServicesGroupTypesEnum) kvp.Value);
        
        #endregion Attributes

        #region Properties

        /// <summary>
        /// Starting point from the parameters; PlanRouteAsync falls back to the current GPS reading
        /// when it is null.
        /// </summary>
        private GpsInformation _startingPosition { get; set; }

        public override string PageTitle => TextSource.GetText("Label_PageTitle_PlanRoute");

        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                _subTitle = value;
                RaisePropertyChanged(() => SubTitle);
            }
        }


        public override bool CanChangeBarcodeReadType => false;

        /// <summary>
        /// Group types offered to the user; Initialize replaces the whole collection, so the change
        /// notification fires once for the new instance.
        /// </summary>
        public ObservableCollection<ServiceGroupTypes> ServiceGroupTypes
        {
            get => _serviceGroupTypes;
            set
            {
                if(_serviceGroupTypes!=value)
                {
                    _serviceGroupTypes = value;
                    RaisePropertyChanged(() => ServiceGroupTypes);
                }
            }
        }

        public ObservableCollection<ServiceGroupTypes> SelectedServicesGroupTypes
        {
            get { return _selectedServicesGroupTypes; }
            set
            {
                if(_selectedServicesGroupTypes!=value)
                {
                    _selectedServicesGroupTypes = value;
                    RaisePropertyChanged(() => SelectedServicesGroupTypes);
                }
            }
        }

        /// <summary>
        /// True when services changed after the current route's creation include deliveries; it
        /// controls whether the matching group type is offered and honoured.
        /// </summary>
        public bool AllowAddNewDeliveriesToCurrentRoute
        {
            get => _allowAddNewDeliveriesToCurrentRoute;
            set
            {
                _allowAddNewDeliveriesToCurrentRoute = value;
                RaisePropertyChanged(() => AllowAddNewDeliveriesToCurrentRoute);
            }
        }

        public bool AllowAddNewPickingsToCurrentRoute
        {
            get => _allowAddNewPickingsToCurrentRoute;
            set
            {
                _allowAddNewPickingsToCurrentRoute = value;
                RaisePropertyChanged(() => AllowAddNewPickingsToCurrentRoute);
            }
        }

        /// <summary>
        /// Exposes the commands created in the constructor so the view can bind to them.
        /// </summary>
        public IMvxCommand ConfirmServicesGrouptypesCommand => _confirmServicesGrouptypesCommand;
        public IMvxCommand CancelServicesGroupTypesCommand => _cancelServicesGroupTypesCommand;

        #endregion Properties

        #region Commands
        private readonly IMvxCommand _confirmServicesGrouptypesCommand;
        private readonly IMvxCommand _cancelServicesGroupTypesCommand;
        #endregion

        #region Constructor

        /// <summary>
        /// The commands are created once here; the cancel command runs an empty handler, so
        /// cancelling the group type choice changes nothing.
        /// </summary>
        public PlanRouteSelectServicesViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _confirmServicesGrouptypesCommand =
                new MvxCommand(OnConfirmServiceGrouptypes);

            _cancelServicesGroupTypesCommand =
                new MvxCommand(OnCancelServiceGrouptypes);
        }

        #endregion Constructor

        #region Public Methods


        /// <summary>
        /// Adds the barcode, advance and services-types options to the base menu; the
        /// services-types option calls ProcessOptionCommand, which leads to ProcessOptionAsync.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();

            options.Add(OPTION_BARCODE);
            options.Add(OPTION_ADVANCE);
            options.Add(new OptionExtended(Constants.OPTIONBASE_SERVICES_TYPES,
                TextSource.GetText(Constants.OPTIONBASE_SERVICES_TYPES.ResourceKey), ProcessOptionCommand,
                showMoreAfter: false, isSeparatedType: false));
            return options;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Advance stays disabled until at least one service is selected, which keeps
            // PlanRouteAsync from running with an empty service list.
            AvailableContextCommands.SafeUpdateOption(
                "MENUITEMID_ADVANCE",
                o => o.IsActive = SelectedServices.SafeCount() > 0);


            // UpdateSubTitleAsync contains no await, so the subtitle is already updated when the
            // call returns even though the task is not awaited.
            UpdateSubTitleAsync();
        }

        /// <summary>
        /// Returns true for the three ids handled here and defers any other id to the base class.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_ADVANCE":
                    await PlanRouteAsync();
                    return true;
                
                case "MENUITEMID_SERVICES_TYPES":
                    // Publishes a message carrying this view model, so the dialog that handles it
                    // can fill SelectedServicesGroupTypes and run the confirm or cancel command.
                    await NotificationManager.PublishAsync(
                        new NotificationShowServicesGouptypesMessage(this));
                    return true;
                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute();
                    return true;
                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        /// <summary>
        /// MvvmCross calls this before Initialize, so these fields are set before any planning can
        /// start.
        /// </summary>
        public void Prepare(PlanRouteSelectServicesParameters parameter)
        {
            _AllowLateDeliveries = parameter.AllowLateDeliveries;
            _selectedVehicleTypes = parameter.SelectedVehicleTypes;
            _startTime = parameter.StartTime;
            _selectedServicesTypes = parameter.SelectedServicesTypes;
            _startingPlace = parameter.StartingPlace;
            _startingPosition = parameter.StartingPosition;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The new-since-creation flags are computed only when a route already has stops, by
            // comparing service changes with that route's creation time.
            if (await RoutePlannerService.StopsExistAsync())
            {
                var services = await AllServices.Instance;
                var dateTime = await RoutePlannerService.GetCreationDateAsync();
                _routeCreationDate = dateTime;
                AllowAddNewDeliveriesToCurrentRoute = services.HasNewDeliveriesSinceDatetime(dateTime);
                AllowAddNewPickingsToCurrentRoute = services.HasNewPickingsSinceDatetime(dateTime);
            }


            // Four group types are always offered; the two new-since-creation types are added only
            // when the matching flag was set above.
            ServiceGroupTypes = new ObservableCollection<ServiceGroupTypes>();
            ServiceGroupTypes.Add(new ServiceGroupTypes(ServicesGroupTypesEnum.Delivery,TextSource.GetText("Label_Page_Title_Main_Deliveries")));
            ServiceGroupTypes.Add(new ServiceGroupTypes(ServicesGroupTypesEnum.Picking, TextSource.GetText("Label_Page_Title_Main_Pickings")));
            ServiceGroupTypes.Add(new ServiceGroupTypes(ServicesGroupTypesEnum.DeliveryWidthIssue, TextSource.GetText("Label_PlanRoutesSelectServices_DeliveriesWiIncidence")));
            ServiceGroupTypes.Add(new ServiceGroupTypes(ServicesGroupTypesEnum.PickingWithIssue, TextSource.GetText("Label_PlanRoutesSelectServices_PickingsIncidence")));
            if (AllowAddNewDeliveriesToCurrentRoute)
            {
                ServiceGroupTypes.Add(new ServiceGroupTypes(ServicesGroupTypesEnum.NewDeliveriesAfterRouteCreated, TextSource.GetText("Label_Item_AddNewDeliveries")));
            }
            if (AllowAddNewPickingsToCurrentRoute)
            {
                ServiceGroupTypes.Add(new ServiceGroupTypes(ServicesGroupTypesEnum.NewPickingsAfterRouteCreated, TextSource.GetText("Label_Item_AddNewPickings")));
            }

            // The stops must be loaded before the subtitle is built, because the subtitle totals
            // the counters of GroupedServices.
            await GetStopsToSelectServicesAsync();

            await UpdateSubTitleAsync();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Plans a route from the stored settings and the selected services, then opens the
        /// confirmation screen or shows an error.
        /// </summary>
        private async Task PlanRouteAsync()
        {
            try
            {
                PlanRouteBusyMessage = "teste";

                // With no starting position passed in, the current GPS reading is used and stored
                // for later runs.
                if (_startingPosition == null)
                {
                    _startingPosition = GpsManager.CurrentInfo;
                }

                // When the GPS data is invalid, the helper is given the notification manager and
                // text source so it can notify the user, and planning stops; the finally block
                // still clears the busy message.
                if (await this.HasInvalidGpsInfoAsync(_startingPosition,NotificationManager,TextSource))
                {
                    return;
                }

                // Planning and navigation run on a thread-pool thread through Task.Run, and the
                // outer await keeps the busy message set until they finish.
                await Task.Run(async () =>
                {
                    // The localized start label is removed before parsing. For example, if
                    // _startTime is that label followed by 08:30, only the time remains;
                    // Convert.ToDateTime parses it with the current culture on today's date, and
                    // the ticks are then marked Utc without conversion, so 08:30 stays 08:30.
                    var startTime = _startTime.Replace(TextSource.GetText("Label_Item_Start"), "");
                    var localStartDateTime =
                        new DateTime(Convert.ToDateTime(startTime).Ticks, DateTimeKind.Utc);
                    

                    var planRouteRequest = new PlanRouteRequest(
                        _AllowLateDeliveries,
                        _selectedVehicleTypes.Key,
                        localStartDateTime,
                        _startingPosition,
                        _startingPlace,
                        SelectedServices.SafeSelect(s => s.Parent.Number).ToList());

                    // A new token source is created for each run, so a token from an earlier run
                    // does not affect this request.
                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;

                    // The planner returns whether a route was planned, a zones-changed flag that
                    // is not read here, and the planned route.
                    var (routePlanned,zonesChanged,plannedRoute) =await RoutePlannerService.PlanRouteAsync(planRouteRequest,_cancellationToken);
                    
                    if (routePlanned)
                    {
                        // The route is passed to the next screen as serialized JSON rather than as
                        // an object.
                        var serializedPlannedRoute = JsonConverter.SerializeObject(plannedRoute);
                        // The finish time is the creation time plus the planned minutes. For
                        // example, a 09:00 creation with 135 minutes gives 11:15, shown in HH:mm
                        // like the start.
                        var finishDate = plannedRoute.CreationDate.AddMinutes(plannedRoute.Minutes);

                        PlanRouteBusyMessage = string.Empty;
                        
                        await this.NavigateAsync<ConfirmRouteViewModel, ConfirmRouteParameters>(
                            new ConfirmRouteParameters
                            {
                                PlannedRouteSerialized = serializedPlannedRoute,
                                StartTime = plannedRoute.CreationDate.ToString("HH:mm"),
                                FinishTime = finishDate.ToString("HH:mm"),
                                StartingPlace = _startingPlace
                            });
                    }
                    else
                    {
                        await NotificationManager.PublishErrorNotificationAsync(
                            TextSource.GetText("Message_Error_RouteNotPlanned"),
                            NotificationModeEnum.Screen);
                    }
                });
            }
            finally
            {
                PlanRouteBusyMessage = string.Empty;
            }
        }

        /// <summary>
        /// Handles a scanned barcode: empty text is ignored, an invalid barcode shows a not-found
        /// toast, and a valid one selects the matching service.
        /// </summary>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            if(barcodeText.IsNullOrEmpty())
                return;

            if (ServiceBarcodeLogic.Instance.Validate(barcodeText))
            {
                await NotificationManager.PublishErrorNotificationAsync(
                    TextSource.GetText("Common_Notification_BarcodeCorrect"), NotificationModeEnum.Toast);
                var serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText);

                // A valid barcode whose service number is in no group ends here without any
                // message.
                if (GroupedServices.Any(s => s.ChildrenAsObservable.Any(a => a.Parent.Number == serviceNumber)))
                {
                    // Every group that contains the number is expanded, but the service is added
                    // only once because SelectedServices is checked by number first.
                    foreach (var item in GroupedServices)
                    {
                        if (item.ChildrenAsObservable.Any(s => s.Parent.Number == serviceNumber))
                        {
                            item.IsExpanded = true;
                            var service = item.ChildrenAsObservable.First(s => s.Parent.Number == serviceNumber);

                            if (service != null)
                            {
                                if (!SelectedServices.Any(s => s.Parent.Number == serviceNumber))
                                {
                                    SelectedServices.Add(service);
                                    service.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                await NotificationManager.PublishErrorNotificationAsync(
                    string.Format(TextSource.GetText("Message_Error_MapsServiceNotFound"), barcodeText),
                    NotificationModeEnum.Toast);
            }
        }
        

        /// <summary>
        /// The subtitle shows the selected count and the sum of the group counters; with groups
        /// counting 3 and 5 and two services selected, the format gets 2 and 8.
        /// </summary>
        public async Task UpdateSubTitleAsync()
        {
            int totalServices = 0;

            foreach (var g in GroupedServices)
                totalServices += g.Counter;

            SubTitle = string.Format(TextSource.GetText("Label_PlanRoutesSelectServices_SubTitle"),
                SelectedServices.SafeCount(), totalServices);
        }

        /// <summary>
        /// Rebuilds the selection from the ticked group types. It clears SelectedServices, then
        /// scans every child of every group once for each ticked type and adds matching services
        /// that are not yet selected by number.
        /// </summary>
        private void OnConfirmServiceGrouptypes()
        {
            SelectedServices.Clear();
            if (SelectedServicesGroupTypes.Any(a => a.GroupType == ServicesGroupTypesEnum.Delivery))
            {
                foreach (var g in GroupedServices)
                {
                    foreach (var item in g.ChildrenAsObservable)
                    {
                        // Plain deliveries are services of delivery type with no issue; the passes
                        // that follow cover deliveries with an issue, pickings without and with an
                        // issue, and then the new-since-creation types.
                        if (item.Parent.IsDeliveryType() &&
                            !SelectedServices.Any(s => s.Parent.Number == item.Parent.Number) &&
                            !item.Parent.HasIssue())
                        {
                            item.IsSelected = true;
                            SelectedServices.Add(item);
                        }
                    }
                }
            }

            if (SelectedServicesGroupTypes.Any(a => a.GroupType == ServicesGroupTypesEnum.DeliveryWidthIssue))
            {
                foreach (var g in GroupedServices)
                {
                    foreach (var item in g.ChildrenAsObservable)
                    {
                        if (item.Parent.IsDeliveryType() &&
                            !SelectedServices.Any(s => s.Parent.Number == item.Parent.Number) && item.Parent.HasIssue())
                        {
                            item.IsSelected = true;
                            SelectedServices.Add(item);
                        }
                    }
                }
            }

            if (SelectedServicesGroupTypes.Any(a => a.GroupType == ServicesGroupTypesEnum.Picking))
            {
                foreach (var g in GroupedServices)
                {
                    foreach (var item in g.ChildrenAsObservable)
                    {
                        if (!item.Parent.IsDeliveryType() &&
                            !SelectedServices.Any(s => s.Parent.Number == item.Parent.Number) &&
                            !item.Parent.HasIssue())
                        {
                            item.IsSelected = true;
                            SelectedServices.Add(item);
                        }
                    }
                }
            }

            if (SelectedServicesGroupTypes.Any(a => a.GroupType == ServicesGroupTypesEnum.PickingWithIssue))
            {
                foreach (var g in GroupedServices)
                {
                    foreach (var item in g.ChildrenAsObservable)
                    {
                        if (!item.Parent.IsDeliveryType() &&
                            !SelectedServices.Any(s => s.Parent.Number == item.Parent.Number) && item.Parent.HasIssue())
                        {
                            item.IsSelected = true;
                            SelectedServices.Add(item);
                        }
                    }
                }
            }

            // The new-since-creation passes run only when the flag allowed that type to be
            // offered. They match any service changed after _routeCreationDate, with or without an
            // issue, so a service an earlier pass already added is skipped by the number check.
            if (AllowAddNewPickingsToCurrentRoute)
            {
                if (SelectedServicesGroupTypes.Any(a => a.GroupType == ServicesGroupTypesEnum.NewPickingsAfterRouteCreated))
                {
                    foreach (var g in GroupedServices)
                    {
                        foreach (var item in g.ChildrenAsObservable)
                        {
                            // For example, a picking with an issue changed after the route was
                            // created, with both PickingWithIssue and NewPickingsAfterRouteCreated
                            // ticked, is added by the issue pass and skipped here.
                            if (!item.Parent.IsDeliveryType() &&
                                item.Parent.LastChangeTimeForPlannedRoute > _routeCreationDate &&
                                !SelectedServices.Any(s => s.Parent.Number == item.Parent.Number))
                            {
                                item.IsSelected = true;
                                SelectedServices.Add(item);

                            }
                        }
                    }
                }
            }            
            
            if (AllowAddNewDeliveriesToCurrentRoute)
            {
                if (SelectedServicesGroupTypes.Any(a => a.GroupType == ServicesGroupTypesEnum.NewDeliveriesAfterRouteCreated))
                {
                    foreach (var g in GroupedServices)
                    {
                        foreach (var item in g.ChildrenAsObservable)
                        {
                            if (item.Parent.IsDeliveryType() &&
                                item.Parent.LastChangeTimeForPlannedRoute > _routeCreationDate &&
                                !SelectedServices.Any(s => s.Parent.Number == item.Parent.Number))
                            {
                                item.IsSelected = true;
                                SelectedServices.Add(item); 
                            }

                        }
                    }
                }
            }

            // Marks every selected service as selected again, then refreshes the subtitle counts
            // to match the new selection.
            SelectedServices.SafeForEach(s => { s.IsSelected = true; });
            UpdateSubTitleAsync();
        }


        private void OnCancelServiceGrouptypes()
        {
        }

        #endregion Private Methods

    }
}
