/*
 * Drives the main services screen: it takes navigation parameters, starts the services list
 * through a child MainServicesViewModel, enables or disables the contextual menu options and acts
 * on menu choices, barcode reads and published notifications. Initialize runs StartAsync inside a
 * busy scope and then completes a TaskCompletionSource. OnViewShownAsync awaits that task, so the
 * first-show work (initial message, Start, page marking) runs only after initialization has
 * finished. UpdateAvailableContextualOptionsAsync caches profile permissions, the current order
 * and route-planning state in fields, and the synchronous UpdateAvailableContextCommands reads
 * them to set each option's IsActive. A manual-sort flag turns off most options and turns on
 * confirm and cancel, and a barcode that matches a listed service leads to the service details
 * screen.
 */
namespace PelviDor.Mobile.Application.ViewModels
{
	using System;
	using PelviDor.Mobile.Application.Core.Services;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;

	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Logic.Assignment;
	using PelviDor.Mobile.Business.Logic.Common;
	using PelviDor.Mobile.Business.Logic.Notifications;
	using PelviDor.Mobile.Business.Logic.Operation;
	using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions;
	using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items;
	using PelviDor.Mobile.Libraries.Interfaces.Device;
	using PelviDor.Mobile.Libraries.Logging;
	using PelviDor.Mobile.Plugins.Courier;
	using PelviDor.Mobile.Presentation.Logic.Common;
	using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

	using JalvaNex.Libraries.Utilities.Extensions;
	using PelviDor.Mobile.Application.Core.Models.Base;
	using PelviDor.Mobile.Business.Logic.UserManagement;
	using Plugin.Permissions.Abstractions;
	using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
	using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
	using JalvaNex.Plugins.Barcode.Common;
	using JalvaNex.Plugins.Device.Core;
	using JalvaNex.Plugins.Notification.Messages;
	using JalvaNex.Plugins.Notification.Messages.OneWay;
	using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
	using PelviDor.Mobile.Application.Core.Messages;
	using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
	using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
	using PelviDor.Mobile.Business.Entities.Common;
	using PelviDor.Mobile.Business.Entities.UserManagement;
	using PelviDor.Mobile.Business.Logic.Messaging;
	using PelviDor.Mobile.Business.Logic.Operation.Routing;
	using PelviDor.Mobile.Busines.Entities.Operation;
	using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
	using PelviDor.Mobile.Plugins.BitmapCreator;
	using MvvmCross;
	using MvvmCross.Navigation;
	using MvvmCross.ViewModels;
	using System.Runtime.CompilerServices;
	using PelviDor.Mobile.Application.Core.Models;
	using PelviDor.Mobile.Application.ViewModels.Main;

    using PelviDor.Mobile.Application.ViewModels.Base;
    using PelviDor.Mobile.Business.Entities;
    using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
    using JalvaNex.Libraries.Core.Services.Barcode;

    using MvvmCross.Base;


    using JalvaNex.Libraries.Core.Extensions;

    using PelviDor.Mobile.Application.ViewModels.Maps;


	/// <summary>
	/// View model for the main screen. MvvmCross hands it MainParameters through Prepare before
	/// Initialize runs, and most of its work is delegated to the ServicesViewModel child created in
	/// the constructor.
	/// </summary>
	public class MainViewModel : PelviDorViewModel, IMvxViewModel<MainParameters>
    {

        /// <summary>
        /// Stays null until Initialize reads the GoogleMapsAndStaticImagesAPIKey parameter, which
        /// is its last step.
        /// </summary>
        public string GoogleApiKey { get; set; }

        /// <summary>
        /// Created at the start of Initialize, completed once StartAsync and the related steps are
        /// done, then awaited and set back to null by the first OnViewShownAsync. While it is null,
        /// later showings skip the first-show work.
        /// </summary>
        private TaskCompletionSource<int> _initializationTask;
        /// <summary>
        /// Loaded from RoutePlannerService.StopsExistAsync during Initialize and not refreshed
        /// anywhere in this class. The reorder-stops and map-plan-route options need it to be true.
        /// </summary>
        private bool _hasPlannedRoute;

        /// <summary>
        /// These capability flags are refreshed on each UpdateAvailableContextualOptionsAsync from
        /// profile parameters and from AllServices. They are cached because
        /// UpdateAvailableContextCommands is synchronous and cannot await them.
        /// </summary>
        private bool _allowViewMapServices;
        private bool _allowViewFixAddresses;
        private bool _allowLocalRoutePlanning;
        private bool _hasServicesToRoutePlanning;
        private bool _allowViewFixGeolocatedAddresses;
        private MainServicesViewModel _servicesViewModel;

        public MainServicesViewModel ServicesViewModel
        {
            get { return _servicesViewModel; }
            private set
            {
                // Raises PropertyChanged only when a different instance is assigned, so setting
                // the same child again does not make bindings refresh.
                if (_servicesViewModel != value)
                {
                    _servicesViewModel = value;
                    this.RaisePropertyChanged(() => ServicesViewModel);
                }
            }
        }

        /// <summary>
        /// Set to true by StartAsync only when it received a non-empty services JSON. After a
        /// barcode read, it makes the other selected services' barcodes travel along to the details
        /// screen.
        /// </summary>
        protected bool InitializedWithServices
        {
            get { return _initializedWithServices; }
            set { _initializedWithServices = value; }
        }

        /// <summary>
        /// Filled by Prepare or restored by ReloadFromBundle. When it is null, Initialize skips
        /// StartAsync entirely and OnViewShownAsync shows no initial message.
        /// </summary>
        protected MainViewModelNavigationParameters NavigationParameters { get; set; }

        private bool _initializedWithServices;
        private bool _isInManualSortMode;
        private bool _hasPromotedAction;
        /// <summary>
        /// Starts as ByDate until UpdateAvailableContextualOptionsAsync reads the stored order
        /// type. The manual-order option is enabled only while this value is Manual.
        /// </summary>
        private ServicesOrderEnum _currentOrder = ServicesOrderEnum.ByDate;

        #region Class implementation

        public MainViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // The child gets this instance, the current Mode and the base configuration loader, so
            // it exists before Prepare or Initialize run. Methods that check ServicesViewModel for
            // null still rely on this assignment.
            ServicesViewModel = new MainServicesViewModel(this, Mode, ConfigurationServiceLoader, servicesFacade);
        }

        public bool IsInManualSortMode
        {
            get
            {
                return _isInManualSortMode;
            }
            set
            {
                // The flag only notifies on a real change. Menu states that depend on it are
                // recomputed only when UpdateAvailableContextualOptionsAsync or
                // UpdateAvailableContextCommands runs, not by this setter.
                if (_isInManualSortMode != value)
                {
                    _isInManualSortMode = value;
                    this.RaisePropertyChanged(() => IsInManualSortMode);
                }
            }
        }

        protected IRoutePlannerService RoutePlannerService
        {
            // Resolved from the MvvmCross IoC container on every access rather than stored, so
            // each use gets whatever registration is current.
            get { return Mvx.IoCProvider.Resolve<IRoutePlannerService>(); }
        }

        protected IBarcodeReadFeedback BarcodeReadFeedback
        {
            // Also resolved on each access. ProcessBarcodeAsync uses it to play the passed or
            // failed sound for every outcome that gives feedback.
            get { return Mvx.IoCProvider.Resolve<IBarcodeReadFeedback>(); }
        }

        public void Prepare(MainParameters parameter)
        {
            // Only copies the nested NavigationParameters. A null parameter would throw here,
            // before Initialize gets to run.
            NavigationParameters = parameter.NavigationParameters;
        }

        public override async Task Initialize()
        {
            // Created before the first await so OnViewShownAsync has something to await even if
            // the view is shown while initialization is still in progress.
            _initializationTask = new TaskCompletionSource<int>();
            // The whole startup runs inside DoWorkAsync with the "Message_Busy_Loading" text, so
            // the busy indicator covers base initialization, list loading and menu setup.
            await this.DoWorkAsync(async () =>
                                   {
                                       // Base initialization runs first, so the services and
                                       // parameters set up by the base are available to StartAsync
                                       // and to the menu update below.
                                       await base.Initialize();
                                       try
                                       {
                                           // All six navigation values go to StartAsync.
                                           // MessageToShow is passed in but is shown later, by
                                           // OnViewShownAsync.
                                           if (NavigationParameters != null)
                                           {
                                               await StartAsync(
                                                                NavigationParameters.Mode,
                                                                NavigationParameters.JsonServicesIds,
                                                                NavigationParameters.LastSelectedServiceId,
                                                                NavigationParameters.MessageToShow,
                                                                NavigationParameters.ViewId,
                                                                NavigationParameters.ServicesOrderByPlannedRoute);
                                           }

                                           // Completing the task releases any OnViewShownAsync
                                           // call that is waiting for startup. The null check
                                           // covers the case where a showing has already cleared
                                           // the field.
                                           if (_initializationTask != null)
                                           {
                                               _initializationTask.SetResult(0);
                                           }

                                           // Set the front view all loaded in order to allow sending notifications to it
                                           if (this.ServicesViewModel != null)
                                           {
                                               // Marks the child's current page as loaded so
                                               // notifications published to the front view can
                                               // reach it. OnViewShownAsync repeats this after the
                                               // view is shown.
                                               this.ServicesViewModel.SetCurrentPage();
                                           }

                                           // Load whether there are services in the planning or not
                                           _hasPlannedRoute = await this.RoutePlannerService.StopsExistAsync();
                                           // This runs after _hasPlannedRoute is loaded, so the
                                           // first menu computation already sees whether planned
                                           // stops exist.
                                           await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.MainMenu);
                                           GoogleApiKey = await ParametersManagerFactory.GetParamAsync<string>(ParametersEnum.GoogleMapsAndStaticImagesAPIKey);
                                       }
                                       catch (Exception ex)
                                       {
                                           // Errors from this block are logged and rethrown to
                                           // DoWorkAsync. In that case SetResult above is skipped
                                           // if the failure came before it.
                                           await LoggingManager.Instance.ErrorAsync(ex);
                                           throw;
                                       }
                                   },
                                   TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Prepares the list state from navigation data. The order switch comes first, then
        /// presentation initialization, then the child's list initialization, then an optional
        /// forced list. All exceptions are logged and swallowed, so Initialize continues after a
        /// failure here.
        /// </summary>
        private async Task StartAsync(
            InitializeModeEnum initializeMode,
            string jsonServicesId,
            string lastSelectedServiceId,
            string messageToShow,
            string listToShow,
            bool servicesOrderByPlannedRoute)
        {

            // Because this catch does not rethrow, Initialize still completes _initializationTask
            // and updates the menu even when list setup failed.
            try
            {
                // First of all, we take into account the order (the tool bar icon normally marks th order with planning selected.
                if (servicesOrderByPlannedRoute)
                {
                    // The planned-route order is applied before anything is initialized, so the
                    // lists built below are already sorted that way.
                    await PresentationContainer.Main.ChangeServicesOrderAsync(ServicesOrderEnum.ByPlannedRoute);
                }

                // Presentation state is initialized with the current BarcodeReadType before the
                // child loads its lists.
                await PresentationContainer.Main.InitializeAsync(BarcodeReadType);

                // Both values are reset on each start. Mode is always set back to Normal here,
                // while the incoming initializeMode goes only to the child's InitializeAsync.
                this.InitializedWithServices = false;
                this.Mode = InitializeModeEnum.Normal;

                // An empty dictionary is the default, so the child always receives a non-null map.
                // Only a non-empty JSON string switches InitializedWithServices to true and is
                // parsed as a string-to-string dictionary.
                Dictionary<string, string> jsonServices = new Dictionary<string, string>();
                if (!jsonServicesId.IsNullOrEmpty())
                {
                    this.InitializedWithServices = true;
                    jsonServices = this.JsonConverter.DeserializeObject<Dictionary<string, string>>(jsonServicesId);
                }

                await ServicesViewModel.InitializeAsync(
                                                        jsonServices,
                                                        lastSelectedServiceId,
                                                        initializeMode,
                                                        BarcodeReadType);

                // The ViewId from navigation is passed in as listToShow. When it is not blank, the
                // child is forced to show that list instead of its default.
                if (!string.IsNullOrWhiteSpace(listToShow))
                {
                    await ServicesViewModel.ForceServicesAsync(listToShow);
                }

                // Called last, after any forced list, so the properties that tell whether services
                // exist reflect the final list.
                this.ServicesViewModel.RaiseExistServicesProperties();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
        }


        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // NavigationParameters is stored as JSON under the key "NavigationParameters" so that
            // ReloadFromBundle can restore it after the process is recreated.
            bundle.Data.Add(nameof(NavigationParameters), JsonConverter.SerializeObject(NavigationParameters));
            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            // Restores the parameters after base reloading, using the same key as
            // SaveStateToBundle.
            NavigationParameters = JsonConverter.DeserializeObject<MainViewModelNavigationParameters>(state.GetValue(nameof(NavigationParameters)));
        }

        protected override void OnViewHidden()
        {
            base.OnViewHidden();
            // The persist call is not awaited, so OnViewHidden returns before it finishes and its
            // exceptions are not observed here. The null check covers the case where no child
            // exists.
            ServicesViewModel?.PersistLastSelectedServiceTypeAsync();
        }

        protected override async Task OnViewShownAsync()
        {
            try
            {
                // Subscriptions are made on every showing. Each message type is routed to a
                // handler below: list refreshes, overdue updates, GPS updates, barcode-type
                // changes, group expansion and list-definition changes.
                SubscribeEvent<NotificationServicesChangedMessage>(OnServicesChangedAsync);
                SubscribeEvent<NotificationServicesAreOverdueMessage>(OnServicesOverdue);
                SubscribeEvent<NotificationRefreshServiceGpsLocationMessage>(OnRefreshServiceGpsLocation);
                SubscribeEvent<NotificationConfigurationBarcodeTypeChangedMessage>(OnConfigurationBarcodeTypeChanged);
                SubscribeEvent<NotificationGroupItemExpandChangedMessage>(OnGroupItemExpandChanged);
                SubscribeEvent<NotificationPushRefreshMessage>(OnPushRefreshMessage);
                SubscribeEvent<NotificationServiceListDefintionsChangedMessage>(OnListDefinitionsChangedAsync);

                // A non-null task means this is the first showing since Initialize. Later showings
                // go to the else branch and only call the base method.
                if (_initializationTask != null)
                {
                    // Waits until Initialize calls SetResult, so the message, Start and page
                    // marking below never run against a half-initialized list.
                    await _initializationTask.Task;
                    if (NavigationParameters != null &&
                        !string.IsNullOrEmpty(NavigationParameters.MessageToShow))
                    {
                        // The navigation message is shown only on this first-show path, because
                        // the task field is cleared at the end of it.
                        AddInitialGenericInfoMessage(NavigationParameters.MessageToShow);
                    }
                    await base.OnViewShownAsync();

                    // Start runs after base.OnViewShownAsync, on the first showing only.
                    this.Start();

                    // Set the front view all loaded in order to allow sending notifications to it
                    if (this.ServicesViewModel != null)
                    {
                        // Repeats the page marking from Initialize now that the view is visible.
                        this.ServicesViewModel.SetCurrentPage();
                    }

                    // Clearing the field makes later OnViewShownAsync calls skip this block and
                    // prevents the initial message from appearing twice.
                    _initializationTask = null;
                }
                else
                {
                    await base.OnViewShownAsync();
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                // Errors are logged and rethrown, so the caller of OnViewShownAsync still sees the
                // failure.
                throw;
            }
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // The base options come first and this screen's options are appended in the order they
            // are added. Each appended OptionExtended routes to ProcessOptionCommand, and its
            // active state is set later by UpdateAvailableContextCommands, which matches options
            // by their MENUITEMID string.
            IList<IOption> availOptions = base.CreateProvidedContextCommands();

            // Adding context async commands to the ContextualMenu.
            availOptions.Add(OPTION_BARCODEREADTYPE);

            // The text of each option comes from TextSource using the ResourceKey on its constant,
            // so labels follow the current localization.
            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_SHOWFIELDS,
                                                this.TextSource.GetText(Constants.OPTIONBASE_SHOWFIELDS.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_DELETESERVICE,
                                                this.TextSource.GetText(Constants.OPTIONBASE_DELETESERVICE.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_MARKSERVICESALLREAD,
                                                this.TextSource.GetText(Constants.OPTIONBASE_MARKSERVICESALLREAD.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_ORDERSERVICES,
                                                this.TextSource.GetText(Constants.OPTIONBASE_ORDERSERVICES.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_MANUALORDERSERVICES,
                                                this.TextSource.GetText(Constants.OPTIONBASE_MANUALORDERSERVICES.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_SHOWMAPS,
                                                this.TextSource.GetText(Constants.OPTIONBASE_SHOWMAPS.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_SOLVEDIRECTION,
                                                this.TextSource.GetText(Constants.OPTIONBASE_SOLVEDIRECTION.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_CORRECTGELOCATEDDIRECTION,
                                                this.TextSource.GetText(Constants.OPTIONBASE_CORRECTGELOCATEDDIRECTION.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_PLANROUTE,
                                                this.TextSource.GetText(Constants.OPTIONBASE_PLANROUTE.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_REORDERSTOPS,
                                                this.TextSource.GetText(Constants.OPTIONBASE_REORDERSTOPS.ResourceKey),
                                                this.ProcessOptionCommand));

            availOptions.Add(new OptionExtended(Constants.OPTIONBASE_MAPPLANROUTE,
                                                this.TextSource.GetText(Constants.OPTIONBASE_MAPPLANROUTE.ResourceKey),
                                                this.ProcessOptionCommand));

            // The barcode option is added after the list options. SEARCH, CONFIRM, CANCEL and
            // ADVANCE are appended after it.
            AddBarcodeMenuOption(availOptions);

            availOptions.Add(OPTION_SEARCH);
            availOptions.Add(OPTION_CONFIRM);
            availOptions.Add(OPTION_CANCEL);

            availOptions.Add(OPTION_ADVANCE);

            return availOptions;
        }

        protected override async Task UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum contextualMenuType, string context = "DEFAULT")
        {
            // The stored order type is refreshed on each call. UpdateAvailableContextCommands
            // compares it with Manual when it enables the manual-order option.
            this._currentOrder = await ServicesOrderManager.GetCurrentOrderTypeAsync();
            // The profile parameters are loaded once per call, and four permissions are read from
            // them and cached: map view, fixing geolocations, fixing addresses and local route
            // planning.
            var profileParametersList = await ProfileParametersFactory.LoadAndGetInstanceAsync();
            this._allowViewMapServices = await profileParametersList.GetParamValueAsync(ProfileParameterEnum.ViewMapData);
            this._allowViewFixGeolocatedAddresses = await profileParametersList.GetParamValueAsync(ProfileParameterEnum.AllowFixingGeolocations);
            this._allowViewFixAddresses = await profileParametersList.GetParamValueAsync(ProfileParameterEnum.AllowFixingDirections);
            this._allowLocalRoutePlanning = await profileParametersList.GetParamValueAsync(ProfileParameterEnum.AllowLocalRoutePlanning);

            // AllServices.Instance is awaited to get the shared services manager. Whether any
            // service can be route-planned is stored for the plan, reorder and map-route options.
            var allServicesInstance = await AllServices.Instance;
            this._hasServicesToRoutePlanning = allServicesInstance.HasServicesForRoutePlanning();

            // The base update is called last, after every cached field above has been refreshed.
            await base.UpdateAvailableContextualOptionsAsync(contextualMenuType, context);
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // With a null child or a null selection, the comparison on a null int is false, so
            // hasSelectedServices is false rather than an exception being thrown.
            bool hasSelectedServices = this.ServicesViewModel?.CurrentSelectedServices?.Count > 0;

            // True only when ServiceTypes exists and holds no items. If the child or ServiceTypes
            // is null, the null result is not equal to 0, so the normal branch below runs instead.
            var hasItemsFiltredList = this.ServicesViewModel?.ServiceTypes?.SafeCount() == 0;

            // With no service types, every option this screen added is turned off and the method
            // returns early, skipping the checks that depend on selection, sort mode and GPS
            // state.
            if (hasItemsFiltredList)
            {
                AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
                                                                                     {
                                                                                         o.IsActive = false;
                                                                                     });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHOWFIELDS", o =>
                                                                                {
                                                                                    o.IsActive = false;
                                                                                });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESERVICE",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_MARKSERVICESALLREAD",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_ORDERSERVICES",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_MANUALORDERSERVICES",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SEARCH",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CANCEL",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHOWMAPS",
                                                          o =>
                                                          {
                                                              o.IsActive = false;
                                                          });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_SOLVEDIRECTION", o =>
                                                                                    {
                                                                                        o.IsActive = false;
                                                                                    });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_CORRECTGEOLOCATEDDIRECTION", o =>
                                                                                                {
                                                                                                    o.IsActive = false;
                                                                                                });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_PLANROUTE", o =>
                                                                               {
                                                                                   o.IsActive = false;
                                                                               });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_REORDERSTOPS", o =>
                                                                                  {
                                                                                      o.IsActive = false;
                                                                                  });

                AvailableContextCommands.SafeUpdateOption("MENUITEMID_MAPPLANROUTE", o =>
                                                                                  {
                                                                                      o.IsActive = false;
                                                                                  });

                return;
            }

            // From here on, most options need the menu options panel to be hidden and the screen
            // to be out of manual sort mode.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
                                                                                 {
                                                                                     o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode;
                                                                                 });

            // A second update on the same option sets its text. When the current type is
            // Continuous the Normal label is shown, and the Continuous label otherwise, so the
            // text names the mode a tap switches to.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
                                                                                 {
                                                                                     o.Text = BarcodeReadType == BarcodeReadTypeEnum.Continuous
                                                                                                  ? TextSource.GetText("Label_MenuItem_Main_Services_BarcodeNormal")
                                                                                                  : TextSource.GetText("Label_MenuItem_Main_Services_BarcodeContinuous");
                                                                                 });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHOWFIELDS", o =>
                                                                            {
                                                                                o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode;
                                                                            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESERVICE",
                                                      o =>
                                                      {
                                                          // Delete needs at least one selected service and all
                                                          // of them must be deletable. Because
                                                          // hasSelectedServices is checked first,
                                                          // CurrentSelectedServices is read only when the
                                                          // child exists.
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && hasSelectedServices && ServicesViewModel.CurrentSelectedServices.All(s => s.CanBeDeleted);
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_MARKSERVICESALLREAD",
                                                      o =>
                                                      {
                                                          // Comparing with true turns a null child, a null
                                                          // service type or a null flag into "inactive".
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && ServicesViewModel?.CurrentServiceType?.HasUnreadServices == true;
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ORDERSERVICES",
                                                      o =>
                                                      {
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode;
                                                      });


            AvailableContextCommands.SafeUpdateOption("MENUITEMID_MANUALORDERSERVICES",
                                                      o =>
                                                      {
                                                          // Manual reordering is offered only when the current
                                                          // list definition supports manual sort and the
                                                          // cached order is Manual. For example, with the
                                                          // order set to ByDate the option stays off even for
                                                          // a list that supports manual sort.
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && ServicesViewModel?.CurrentServiceType?.ListDefinition?.HasManualSort() == true && (this._currentOrder == ServicesOrderEnum.Manual);
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE",
                                                      o =>
                                                      {
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode;
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_SEARCH",
                                                      o =>
                                                      {
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode;
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE",
                                                      o =>
                                                      {
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && hasSelectedServices;
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM",
                                                      o =>
                                                      {
                                                          // Confirm and cancel work the opposite way from the
                                                          // other options: they are active only while manual
                                                          // sort mode is on.
                                                          o.IsActive = !IsMenuOptionsVisible && IsInManualSortMode;
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CANCEL",
                                                      o =>
                                                      {
                                                          o.IsActive = !IsMenuOptionsVisible && IsInManualSortMode;
                                                      });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_SHOWMAPS",
                                                      o =>
                                                      {
                                                          o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && this._allowViewMapServices;
                                                      });

            // Ids of services in expanded groups that have no GPS location, leaving out those
            // whose parent is non-documented. A null anywhere in the chain gives a null list.
            var groupsServicesIdsWoGpsLocation = ServicesViewModel?.CurrentServiceType?.GroupedServices?.Where(a => a.IsExpanded).SelectMany(g => g.ChildrenAsObservable).Where(a => !a.HasGpsLocation && !a.Parent.IsNonDocumented()).Select(a => a.Id).ToList();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_SOLVEDIRECTION", o =>
                                                                                {
                                                                                    // The check on the list count is false when the list
                                                                                    // is null, so the option is off unless at least one
                                                                                    // such service exists.
                                                                                    o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && this._allowViewFixAddresses && (groupsServicesIdsWoGpsLocation?.Count() > 0);
                                                                                });

            // Ids of services in expanded groups that have a GPS location. Unlike the list above,
            // it applies no non-documented filter.
            var groupsServicesIdsWiGpsLocation = ServicesViewModel?.CurrentServiceType?.GroupedServices?.Where(a => a.IsExpanded).SelectMany(g => g.ChildrenAsObservable).Where(a => a.HasGpsLocation).Select(a => a.Id).ToList();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CORRECTGEOLOCATEDDIRECTION", o =>
                                                                                            {
                                                                                                o.IsActive = !IsMenuOptionsVisible && !IsInManualSortMode && this._allowViewFixGeolocatedAddresses && (groupsServicesIdsWiGpsLocation?.Count() > 0);
                                                                                            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_PLANROUTE", o =>
                                                                           {
                                                                               // Route planning does not check manual sort mode. It
                                                                               // needs the local planning permission and at least
                                                                               // one service that can be route-planned.
                                                                               o.IsActive = !IsMenuOptionsVisible && this._allowLocalRoutePlanning && this._hasServicesToRoutePlanning;
                                                                           });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_REORDERSTOPS", o =>
                                                                              {
                                                                                  // Reordering stops and the route map both need
                                                                                  // planned stops loaded at Initialize and services
                                                                                  // that can be route-planned.
                                                                                  o.IsActive = !IsMenuOptionsVisible && this._hasPlannedRoute && this._hasServicesToRoutePlanning;
                                                                              });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_MAPPLANROUTE", o =>
                                                                              {
                                                                                  o.IsActive = !IsMenuOptionsVisible && this._hasPlannedRoute && this._hasServicesToRoutePlanning;
                                                                              });
        }

        public override async Task<bool> ProcessServiceListOptionAsync(string selectedOptionId)
        {
            // The option id is matched ignoring case. A null ServiceListOptions or no match gives
            // null and the method returns false.
            var option = ServiceListOptions?.FirstOrDefault(opt => opt.Id.Equals(selectedOptionId, StringComparison.OrdinalIgnoreCase));
            if (option == null)
            {
                return false;
            }

            // The chosen option's list definition is forced on the child, then the menu options
            // panel is closed.
            await this.ServicesViewModel.ForceServicesAsync(option.ServiceListDefinition.Id);

            IsMenuOptionsVisible = false;
            return true;
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Each case handles one MENUITEMID. Apart from an early return in delete, control
            // always falls through to the base ProcessOptionAsync with the same id, and its result
            // is returned.
            switch (selectedOptionId)
            {
                case "MENUITEMID_SELECTIONTYPE":
                    {
                        // Switches between single and multiple selection on the child.
                        ServicesViewModel.CanMultiSelect = !ServicesViewModel.CanMultiSelect;
                        break;
                    }
                case "MENUITEMID_BARCODEREADTYPE":
                    {
                        await ToggleBarcodeReadTypeAsync();
                        break;
                    }
                case "MENUITEMID_DELETESERVICE":
                    {
                        // With nothing selected, the method returns true at once and the base
                        // handler is not called.
                        if (this.ServicesViewModel.CurrentSelectedServices.Count == 0)
                        {
                            return true;
                        }

                        // Deletion runs inside DoWorkAsync with showBusyOnFront set to false, so
                        // no busy message is shown in front.
                        await this.DoWorkAsync(async () =>
                                               {
                                                   // The assignment type comes from the first selected
                                                   // service only. If that service is a Pickup, every
                                                   // selected service is removed with
                                                   // AutoAssignPicking, and otherwise with
                                                   // ReopenDeliveries.
                                                   var currentService = this.ServicesViewModel.CurrentSelectedServices.First();

                                                   // If service belongs to manager, we need to update it on AssignmentManager also:
                                                   ServiceAssignmentTypeEnum serviceAssignmentType =
                                                       currentService.Type == ServiceTypeEnum.Pickup
                                                           ? ServiceAssignmentTypeEnum.AutoAssignPicking
                                                           : ServiceAssignmentTypeEnum.ReopenDeliveries;

                                                   // The manager for the chosen type is loaded before
                                                   // assignments are queued and processed.
                                                   var assignmentManager = AssignmentTypeFactory.GetAssignmetType(serviceAssignmentType);
                                                   await assignmentManager.LoadAsync();

                                                   // One Remove entry per selected service is added to
                                                   // the shared ServiceAssignmentList singleton, with
                                                   // PickType NotAppliable.
                                                   foreach (IServicePresentation service in ServicesViewModel.CurrentSelectedServices)
                                                   {
                                                       ServiceAssignmentList.Instance.Add(
                                                                                          new ServiceAssignment
                                                                                          {
                                                                                              ServiceNumber = service.Id,
                                                                                              PickType = ServicePickTypeEnum.NotAppliable,
                                                                                              AssingmentOperation =
                                                                                                  ServiceAssignmentOperationEnum.Remove,
                                                                                              AssignmentType = serviceAssignmentType
                                                                                          });
                                                   }

                                                   // All queued assignments, including any already in
                                                   // the shared list, are processed as a Remove
                                                   // operation.
                                                   await
                                                       assignmentManager.ProcessAssignmentsAsync(
                                                                                                 ServiceAssignmentList.Instance
                                                                                                                      .Assignments,
                                                                                                 ServiceAssignmentOperationEnum
                                                                                                     .Remove);

                                                   // The shared list is cleared after processing so
                                                   // these entries are not processed again by a later
                                                   // assignment run.
                                                   await ServiceAssignmentList.Instance.ClearAsync();

                                                   await NotificationManager.PublishAsync(
                                                                                          new
                                                                                              NotificationClearSelectedServicesMessage());

                                                   // The lists are rebuilt on the main thread because
                                                   // this code runs inside the background work
                                                   // delegate.
                                                   InvokeOnMainThread(ServicesViewModel.UpdateAllLists);
                                               },
                                               showBusyOnFront: false);

                        break;
                    }
                case "MENUITEMID_SHOWFIELDS":
                    {
                        // Publishing the message asks the UI to show the visible-fields selection.
                        // An analytics event is then recorded.
                        await NotificationManager.PublishAsync(new NotificationShowServicesVisibleFieldsMessage(this));

                        await this.AnalyticsManager.ServicesFieldsEnteredAsync();
                        break;
                    }
                case "MENUITEMID_MARKSERVICESALLREAD":
                    {
                        // No unread services, or a null child or service type, ends this case with
                        // no change.
                        if (this.ServicesViewModel?.CurrentServiceType?.HasUnreadServices != true)
                        {
                            break;
                        }

                        this.ServicesViewModel.CurrentServiceType.MarkAllAsRead();

                        break;
                    }
                case "MENUITEMID_ORDERSERVICES":
                    {
                        // The route-planning permission is read fresh here instead of from the
                        // cached _allowLocalRoutePlanning field.
                        var profileParametersList = await ProfileParametersFactory.LoadAndGetInstanceAsync();

                        List<string> lstServicesOrder;
                        if (!await profileParametersList.GetParamValueAsync(ProfileParameterEnum.AllowLocalRoutePlanning))
                        {
                            // Without local route planning the planned-route order is hidden.
                            lstServicesOrder = ServicesOrderValueKey.Where(a => a.Value != ServicesOrderEnum.ByPlannedRoute).Select(kvp => kvp.Key).Select(k => TextSource.GetText(k)).ToList();
                        }
                        else
                        {
                            lstServicesOrder = ServicesOrderValueKey.Keys.Select(k => TextSource.GetText(k)).ToList();
                        }

                        // The choices are published as a question with custom answers, and the
                        // awaited result carries the answer that was picked.
                        var msg = await NotificationManager.PublishAsync<NotificationQuestionCustomAnswerResult>(new NotificationQuestionWithCustomAnswerMessageEx(
                                                                    this,
                                                                    TextSource.GetText("Label_Dialog_Title_OrderServices"),
                                                                    lstServicesOrder));

                        // Applying the order runs in the background and is not awaited, so
                        // ProcessOptionAsync goes on to the base handler straight away.
                        OnServicesOrderTypeSelected(msg);
                        break;
                    }

                case "MENUITEMID_MANUALORDERSERVICES":
                    {
                        await OnBeginManualSortAsync();

                        break;
                    }

                case "MENUITEMID_ADVANCE":
                    {
                        // The selected services are passed to
                        // PresentationContainer.Main.TrySubmitAsync through TrySubmitAsync,
                        // together with the main presentation context.
                        await TrySubmitAsync(PresentationContainer.Main.Context, () =>
                                                                                 {
                                                                                     return PresentationContainer.Main.TrySubmitAsync(this.ServicesViewModel.CurrentSelectedServices);
                                                                                 });
                        break;
                    }
                case "MENUITEMID_SEARCH":
                    {
                        await NotificationManager.PublishAsync(new NotificationShowServicesSearchMessage(this));

                        await AnalyticsManager.SearchServicesEnteredAsync();
                        break;
                    }
                case "MENUITEMID_BARCODE":
                    {
                        // Runs the base barcode toggle command synchronously.
                        this.BarcodeToggleCommand.Execute();
                        break;
                    }
                case "MENUITEMID_CONFIRM":
                    {
                        // The new order is saved first, and only then is the sort-completed
                        // message published.
                        await OnConfirmManualSortAsync();

                        await NotificationManager.PublishAsync(new NotificationServicesSortCompletedMessage(this));
                        break;
                    }
                case "MENUITEMID_CANCEL":
                    {
                        await OnCancelManualSortAsync();
                        break;
                    }
                case "MENUITEMID_SHOWMAPS":
                    // These three screens start navigation without awaiting it, so their errors
                    // are not seen by this method.
                    ShowMaps();
                    break;
                case "MENUITEMID_SOLVEDIRECTION":
                    ShowSolveDirections();
                    break;
                case "MENUITEMID_CORRECTGEOLOCATEDDIRECTION":
                    ShowCorrectDirections();
                    break;
                case "MENUITEMID_PLANROUTE":
                    // The planning screens are navigated to without parameters.
                    await this.NavigateAsync<PlanRouteViewModel>();
                    break;
                case "MENUITEMID_REORDERSTOPS":
                    await this.NavigateAsync<ReorderPlannedRouteViewModel>();
                    break;
                case "MENUITEMID_MAPPLANROUTE":
                    await this.NavigateAsync<PlannedRouteMapViewModel>();
                    break;

                default:
                    {
                        break;
                    }
            }

            // Every id that reaches this point is also passed to the base handler, including ids
            // handled above, and the base result is returned.
            return await base.ProcessOptionAsync(selectedOptionId);
        }

        public override async Task OnMenuShownAsync()
        {
            // The base runs first, then the child is told the menu is visible and gets its own
            // notification.
            await base.OnMenuShownAsync();

            if (this.ServicesViewModel != null)
            {
                this.ServicesViewModel.IsMenuOptionsVisible = true;
                await this.ServicesViewModel.OnMenuShownAsync();
            }
        }

        public override async Task OnMenuHiddenAsync()
        {
            await base.OnMenuHiddenAsync();

            // A missing child makes hiding the menu a no-op after the base call.
            if (this.ServicesViewModel == null)
            {
                return;
            }

            this.ServicesViewModel.IsMenuOptionsVisible = false;
            await this.ServicesViewModel.OnMenuHiddenAsync();
        }

        private async Task OnServicesChangedAsync(NotificationServicesChangedMessage msg)
        {
            // Services-changed and push-refresh messages both lead to a full list rebuild.
            await RefreshListsContentAsync();
        }

        private async Task OnPushRefreshMessage(NotificationPushRefreshMessage msg)
        {
            await RefreshListsContentAsync();
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. It does nothing when there is no child.
        /// </summary>
        public Task RefreshListsContentAsync()
        {
            if (this.ServicesViewModel == null)
            {
                return Task.FromResult(true);
            }

            ServicesViewModel.UpdateAllLists();
            return Task.FromResult(true);
        }

        private Task OnServicesOverdue(NotificationServicesAreOverdueMessage msg)
        {
            if (this.ServicesViewModel == null)
            {
                return Task.FromResult(true);
            }

            // The overdue services carried by the message are handed to the child as they are.
            this.ServicesViewModel.UpdateOverdueServices(msg.OverdueServices);
            return Task.FromResult(true);
        }

        private async Task OnConfigurationBarcodeTypeChanged(NotificationConfigurationBarcodeTypeChangedMessage msg)
        {
            if (this.ServicesViewModel == null)
            {
                return;
            }

            // The message flag is mapped to the read-type enum: true gives Continuous and false
            // gives Normal. The child is given the same value, then the menu is recomputed so the
            // barcode option's label follows the change.
            BarcodeReadType = msg.IsListsBarcodeTypeContinous ? BarcodeReadTypeEnum.Continuous : BarcodeReadTypeEnum.Normal;
            this.ServicesViewModel.BarcodeReadType = BarcodeReadType;
            await UpdateContextOptions();
        }

        private async Task OnGroupItemExpandChanged(NotificationGroupItemExpandChangedMessage msg)
        {
            // Expanding or collapsing a group changes which services count for the map and address
            // options, so the menu is recomputed.
            await UpdateContextOptions();
        }

        private Task OnRefreshServiceGpsLocation(NotificationRefreshServiceGpsLocationMessage msg)
        {
            // Each GPS entry is matched to the first service across all service types whose parent
            // Number equals the entry's service number. Entries with no match are skipped.
            foreach (var item in msg.ServiceGpsLocationList)
            {
                // If the child or ServiceTypes is null, the null result makes the entry be skipped
                // rather than throw.
                var service =
                    ServicesViewModel?
                        .ServiceTypes?
                        .SelectMany(a => a.GroupedServices)
                        .SelectMany(c => c.ChildrenAsObservable)
                        .FirstOrDefault(a => a.Parent.Number == item.ServiceNumber);

                if (service != null)
                {
                    InvokeOnMainThread(() =>
                        {
                            service.Latitud = Convert.ToDouble(item.Latitude);
                            service.Longitud = Convert.ToDouble(item.Longitude);
                        });
                }
            }

            return Task.FromResult(true);
        }

        private async Task OnListDefinitionsChangedAsync(NotificationServiceListDefintionsChangedMessage arg)
        {
            if (this.ServicesViewModel == null)
            {
                return;
            }

            // An empty dictionary means no preselected services when the available lists are
            // rebuilt.
            await this.ServicesViewModel.UpdateAvailableViewListsAsync(new Dictionary<string, string>());
        }

        protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            // The read is handled inside DoWorkAsync with the "Message_Busy_Processing" text. An
            // empty barcode does nothing.
            return DoWorkAsync(async () =>
                               {
                                   if (!barcodeText.IsNullOrEmpty())
                                   {
                                       // ProcessBarcodeAsync returns the matched service number,
                                       // or an empty string after it has already given its own
                                       // feedback.
                                       var readServiceId = await ProcessBarcodeAsync(barcodeText,
                                                                                        this
                                                                                            .ServicesViewModel
                                                                                            .CurrentSelectedServicesId,
                                                                                        await this.ServicesViewModel.GetMaxServicesSelectedAsync());

                                       if (!readServiceId.IsNullOrEmpty())
                                       {
                                           // The map from service id to barcode starts with the
                                           // service just read and the scanned text.
                                           var readCode = new Dictionary<string, string> { { readServiceId, barcodeText } };
                                           if (this.InitializedWithServices)
                                           {
                                               // When the screen started with services, the other
                                               // selected services are added with their own
                                               // barcodes. The read service is left out so its
                                               // scanned text is kept. For example, with A and B
                                               // selected and B scanned, the map becomes {B:
                                               // scanned, A: A.Barcode}.
                                               var previousInitializedCodes =
                                                   this.ServicesViewModel.CurrentSelectedServices
                                                       .Where(s => s.Id != readServiceId)
                                                       .ToDictionary(s => s.Id,
                                                                     bc => bc.Barcode);


                                               readCode.SafeAddRange(previousInitializedCodes);
                                           }

                                           // Details are opened with pick type Barcode and the
                                           // read service as the last selected one.
                                           this.NavigateToServiceDetails(readCode, readServiceId, ServicePickTypeEnum.Barcode);
// ReSharper disable once RedundantJumpStatement
                                           return;
                                       }
                                   }

                               },
                               TextSource.GetText("Message_Busy_Processing"));
        }

        /// <summary>
        /// Returns the service number when the barcode matches a service shown in the lists, and an
        /// empty string in every other case. Each rejection plays the failed sound and publishes an
        /// error message, except the final fallthrough, which gives no feedback.
        /// </summary>
        public async Task<string> ProcessBarcodeAsync(string barcode, IList<string> selectedServices, int maxAllowedServices)
        {
            // Barcodes that fail ServiceBarcodeLogic validation are rejected before any service
            // lookup.
            if (!ServiceBarcodeLogic.Instance.Validate(barcode))
            {
                await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcFailed);

                await this.NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(
                        this,
                        TextSource.GetText("Message_Info_InvalidBarcode"),
                        NotificationModeEnum.ErrorMessage));

                return "";
            }

            var allServicesManager = await AllServices.Instance;
            // The barcode is turned into a service number, which is the key used for matching in
            // the lookups below.
            var serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);

            // The listed services are indexed by parent Number, keeping documented services and
            // non-documented ones received from elsewhere. When two entries share a number, the
            // later one overwrites the earlier.
            var serviceList = new Dictionary<string, IServicePresentation>();
            foreach (var servicePresentation in ServicesViewModel.ServiceTypes
                .SelectMany(vm => vm.GroupedServices.SelectMany(g => g.ChildrenAsObservable))
                .Where(
                    a =>
                        !a.Parent.IsNonDocumented() || a.Parent.LastChangeSource == LastChangeSourceEnum.Received))
            {
                serviceList[servicePresentation.Parent.Number] = servicePresentation;
            }

            if (serviceList.TryGetValue(serviceNumber, out IServicePresentation selectedServicePresentation))
            {
                // Selection limits apply only when something is already selected. For example,
                // with 3 selected and a maximum of 3, 3 + 1 > 3 rejects the read.
                if (selectedServices.Count > 0)
                {
                    if (selectedServices.Count + 1 > maxAllowedServices)
                    {
                        await this.NotificationManager.DelayedPublishAsync(
                            new NotificationGenericMessage(
                                this,
                                TextSource.GetText("Common_MaxNumberOfServicesSelected"),
                                NotificationModeEnum.ErrorMessage));

                        await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcFailed);

                        return "";
                    }

                    if (selectedServices.Count > 0)
                    {
                        // The scanned service must have the same service type as the first
                        // selected one. Otherwise that service's ongoing-type title is shown as
                        // the error.
                        var serviceSelected = await allServicesManager.GetServiceAsync(selectedServices[0]);

                        // IMPORTANT: Mal uso de mensajeria de notificación este mensaje no es un genericmessage.
                        if (serviceSelected.ServiceType != selectedServicePresentation.Parent.ServiceType)
                        {
                            await this.NotificationManager.DelayedPublishAsync(
                                new NotificationGenericMessage(
                                    this,
                                    serviceSelected.GetOngoingServiceTypeTitle(),
                                    NotificationModeEnum.ErrorMessage));

                            await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcFailed);

                            return "";
                        }
                    }
                }

                // On success the service is marked as read, a "barcode correct" notification is
                // published and the passed sound is played.
                await ServicesViewModel.MarkAsReadAsync(serviceNumber);

                await this.NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(
                        this,
                        TextSource.GetText("Common_Notification_BarcodeCorrect"),
                        NotificationModeEnum.ErrorMessage));

                await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcPassed);

                return serviceNumber;
            }

			// A number not in the lists starts as "nonexistent". If AllServices knows it,
			// MustBeAssigned decides instead, so an unknown number, or a known one that must be
			// assigned, gets the nonexistent-service message.
			var serviceExist = true;
			if (allServicesManager.Contains(serviceNumber))
			{
                var serviceExistCheck = await allServicesManager.GetServiceAsync(serviceNumber);
                serviceExist = serviceExistCheck.MustBeAssigned();
            }
           

            if (serviceExist)
            {
                await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcFailed);
                await this.NotificationManager.DelayedPublishAsync(
                    new NotificationGenericMessage(
                        this,
                        TextSource.GetText("BarcodeRead_Notification_UnexistingService"),
                        NotificationModeEnum.ErrorMessage));

                return "";
            }

            // not found in client services, check also if it has already been processed
            var service = await allServicesManager.GetServiceAsync(serviceNumber);

            // A service whose type is not allowed to finish is rejected with its non-documented
            // title.
            if (!service.IsServiceTypeAllowedToFinish())
            {
                await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcFailed);
                await this.NotificationManager.DelayedPublishAsync(
                        new NotificationGenericMessage(
                            this,
                            service.GetNonDocumentedTitle(),
                            NotificationModeEnum.ErrorMessage));

                return "";
            }

            // Services already finished on delivery or on pickup are reported as nonexistent.
            if (service.UpToDateState == ServiceStateTypeEnum.FinishedOnDelivery ||
                service.UpToDateState == ServiceStateTypeEnum.FinishedOnPickup)
            {
                await this.BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeOrNfcFailed);
                await this.NotificationManager.DelayedPublishAsync(
                        new NotificationGenericMessage(
                            this,
                            TextSource.GetText("BarcodeRead_Notification_UnexistingService"),
                            NotificationModeEnum.ErrorMessage));

                return "";
            }

            // Every path past the list match ends with an empty string, so only a service found in
            // the current lists leads to navigation.
            return "";
        }


        private void NavigateToServiceDetails(IDictionary<string, string> services, string lastSelectedServiceId,  ServicePickTypeEnum pickType = ServicePickTypeEnum.NotAppliable)
        {
            // An empty map does nothing, so no navigation happens without at least one service.
            if (services.Count <= 0)
            {
                return;
            }

            var jsonSelectedServices = JsonConverter.SerializeObject(services);
            // Navigation runs in DoWorkAsync without being awaited and with no busy message in
            // front. The serialized map, Mode, BarcodeReadType and the pick type are passed on,
            // and IsOnline is set to false.
            this.DoWorkAsync(async () =>
                             {
                                 await this.NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(
                                                                                                              new ServicesDetailParameters()
                                                                                                              {
                                                                                                                  Mode = Mode,
                                                                                                                  JsonServicesId = jsonSelectedServices,
                                                                                                                  ServicePickType = pickType,
                                                                                                                  LastSelectedServiceId = lastSelectedServiceId,
                                                                                                                  BarcodeReadType = BarcodeReadType,
                                                                                                                  IsOnline = false
                                                                                                              });
                             },
                             showBusyOnFront: false);

        }

        public override async Task ToggleBarcodeReadTypeAsync(bool publishInfoNotification = true)
        {
            // After the base toggles the read type, the child recomputes its own context commands.
            await base.ToggleBarcodeReadTypeAsync(publishInfoNotification);
            if (this.ServicesViewModel != null)
            {
                await this.ServicesViewModel.UpdateAvailableContextCommandsAsync();
            }
        }


        /// <summary>
        /// The answer is looked up by its text in the full order dictionary. Errors are logged
        /// without being awaited.
        /// </summary>
        private void OnServicesOrderTypeSelected(NotificationQuestionCustomAnswerResult msg)
        {
            try
            {
                // A null result or a negative answer index leaves the order unchanged.
                if (msg != null && msg.SelectedAnswerIndex >= 0)
                {
                    // The answer is found by its text: without local route planning the list shown
                    // leaves the planned route out, so its index is not the dictionary's.
                    var orderType = ServicesOrderValueKey.First(kvp => TextSource.GetText(kvp.Key) == msg.SelectedAnswer);

                    OrderServices(orderType.Value);
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        private void OrderServices(ServicesOrderEnum orderType)
        {
            // Runs in DoWorkAsync without being awaited. The order is changed first, then manual
            // sort mode is left for any order except Manual, then the lists are rebuilt on the
            // main thread.
            this.DoWorkAsync(async () =>
                             {
                                 await PresentationContainer.Main.ChangeServicesOrderAsync(orderType);

                                 if (orderType != ServicesOrderEnum.Manual)
                                 {
                                     // silent defaults to true, so the menu is not refreshed here.
                                     await SetIsInManualSortModeAsync(false);
                                 }

                                 this.InvokeOnMainThread(() =>
                                                         {
                                                             // re-order by the new selected criteria if necessary
                                                             this.ServicesViewModel.UpdateAllLists();
                                                         });
                             },
                             TextSource.GetText("Message_Busy_Loading"));
        }

        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);

            // A NotAllowed result only shows the error message and does not navigate.
            if (submitMessage.Result == SubmitResultEnum.NotAllowed)
            {
                await this.PublishErrorNotificationAsync(submitMessage.Message);
                return;
            }

            // Otherwise details are opened with each selected service's id and barcode and the
            // child's last selected id, using the default NotAppliable pick type. The filter is
            // cleared afterwards.
            this.NavigateToServiceDetails(this.ServicesViewModel.CurrentSelectedServices.ToDictionary(s => s.Id,
                                                                                                      bc => bc.Barcode),
                                                                                                      this.ServicesViewModel.CurrentLastSelectedServiceId);
            this.ServicesViewModel.ClearFilter();
        }

        private async Task OnBeginManualSortAsync()
        {
            // The flag is set before analytics runs, so GetHintForAnalyticsAsync already returns
            // "ReorderServicesHint".
            await this.SetIsInManualSortModeAsync(true);

            await NotificationManager.PublishAsync(new NotificationShowManualOrderMessage(this));

            await AnalyticsManager.ScreenEnteredAsync(this, await GetHintForAnalyticsAsync());
        }

        /// <summary>
        /// The flat list order is saved as the new manual order.
        /// </summary>
        private async Task OnConfirmManualSortAsync()
        {
            // Leaves sort mode, saves the current type's flat list as the Manual order, then
            // rebuilds the lists so they show the saved order.
            await SetIsInManualSortModeAsync(false);
            await PresentationContainer.Main.ChangeServicesOrderAsync(ServicesOrderEnum.Manual, ServicesViewModel.CurrentServiceType.ServicesFlatList);
            ServicesViewModel.UpdateAllLists();
        }

        public async Task SetIsInManualSortModeAsync(bool isInSortMode, bool silent = true)
        {
            // With silent set to true, the default, only the flag changes and the contextual menu
            // is left as it was.
            this.IsInManualSortMode = isInSortMode;
            if (!silent)
            {
                await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.MainMenu);
            }
        }

        public async Task OnCancelManualSortAsync()
        {
            // Leaves sort mode without saving any order, refreshes the current type's list and
            // publishes sort completed.
            await SetIsInManualSortModeAsync(false);
            this.ServicesViewModel.CurrentServiceType.UpdateServicesList();

            await this.NotificationManager.PublishAsync(new NotificationServicesSortCompletedMessage(this));
        }

        protected override void OnBack()
        {
            // Back cancels manual sorting without awaiting it. Outside sort mode this override
            // does nothing.
            if (IsInManualSortMode)
            {
                this.OnCancelManualSortAsync();
            }
        }

        public async Task UpdateContextOptions()
        {
            // Uses the VisibilityChanged menu type, unlike Initialize, which uses MainMenu.
            await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.VisibilityChanged);
        }

        private void ShowMaps()
        {
            // Every service in an expanded group of the current type is sent, with or without a
            // location. The ids are serialized as a JSON array and navigation is not awaited.
            var ids = from service in ServicesViewModel.CurrentServiceType.GroupedServices.Where(g => g.IsExpanded)
                              .SelectMany(g => g.ChildrenAsObservable)
                      select service.Id;

            // Serialize to Json supported by notation with named parameters
            var jsonSelectedServices = JsonConverter.SerializeObject(ids);

            this.NavigateAsync<MapsViewModel, MapsParameters>(new MapsParameters
                                                                {
                                                                    ServicesIds = jsonSelectedServices,
                                                                    NavigateFromMain = true
                                                                });
        }

        private void ShowCorrectDirections()
        {
            // Only services with a GPS location are sent, leaving out the Nondocumented and
            // NonProgrammed types.
            var ids = from service in ServicesViewModel.CurrentServiceType.GroupedServices.Where(g => g.IsExpanded)
                              .SelectMany(g => g.ChildrenAsObservable)
                      where service.HasGpsLocation
                      where service.Type != ServiceTypeEnum.Nondocumented && service.Type != ServiceTypeEnum.NonProgrammed
                      select service.Id;

            // Serialize to Json supported by notation with named parameters
            var jsonSelectedServices = JsonConverter.SerializeObject(ids);

            this.NavigateAsync<CorrectDirectionsViewModel, CorrectDirectionsParameters>(new CorrectDirectionsParameters
                                                                                            {
                                                                                                ServicesIds = jsonSelectedServices
                                                                                            });
        }

        private void ShowSolveDirections()
        {
            // Only services without a GPS location are sent, leaving out the same two types.
            var ids = from service in ServicesViewModel.CurrentServiceType.GroupedServices.Where(g => g.IsExpanded)
                              .SelectMany(g => g.ChildrenAsObservable)
                      where !service.HasGpsLocation
                      where service.Type != ServiceTypeEnum.Nondocumented && service.Type != ServiceTypeEnum.NonProgrammed
                      select service.Id;

            // Serialize to Json supported by notation with named parameters
            var jsonSelectedServices = JsonConverter.SerializeObject(ids);

            this.NavigateAsync<SolveDirectionsViewModel, SolveDirectionsParameters>(new SolveDirectionsParameters
                                                                                        {
                                                                                            ServicesIds = jsonSelectedServices
                                                                                        });
        }

        protected override Task<string> GetViewNameForAnalyticsAsync()
        {
            var viewId = "";
            // The view name is empty while in manual sort mode. Otherwise it is the list
            // definition's AnalyticsId, or null when the child or service type is missing.
            if (!IsInManualSortMode)
            {
                viewId = this.ServicesViewModel?.CurrentServiceType?.ListDefinition.AnalyticsId;
            }

            return Task.FromResult(viewId);
        }

        protected override Task<string> GetHintForAnalyticsAsync()
        {
            // The hint is set only during manual sort, which is when OnBeginManualSortAsync
            // reports the screen.
            return Task.FromResult(IsInManualSortMode ? "ReorderServicesHint" : "");
        }

        public async Task RefreshVisibleFieldsSelectionPropertiesAsync()
        {
            // Forwards to the child and expects it to exist.
            await ServicesViewModel.RefreshVisibleFieldsSelectionPropertiesAsync();
        }

        public override bool HasPromotedAction => _hasPromotedAction;

        protected override async Task<PromotedActionDefinition> CreatePromotedActionAsync()
        {
            // The image id is set on the action returned by the base, then
            // UpdatePromotedActionAsync acts on the PromotedAction property rather than on this
            // local object.
            var promotedAction = await base.CreatePromotedActionAsync();
            promotedAction.ImageId = "ic_action_plus";

            await UpdatePromotedActionAsync();
            return promotedAction;
        }

        public async Task UpdatePromotedActionAsync()
        {
            // Without a promoted action nothing happens. Otherwise it is hidden, and it is hidden
            // on every call.
            if (PromotedAction == null)
            {
                return;
            }

            PromotedAction.IsVisible = false;
        }

        public override Task OnPromotedActionAsync()
        {
            // With no child a completed task is returned. Otherwise the child handles the promoted
            // action.
            if (this.ServicesViewModel == null)
            {
                return Task.FromResult(true);
            }
            return this.ServicesViewModel.OnPromotedActionAsync();
        }

        /// <summary>
        /// Built once per type from the attribute key-value pairs of ServicesOrderEnum, leaving out
        /// empty keys. The keys are resource keys given to TextSource, so menu texts and the
        /// matching of answers both rely on this dictionary.
        /// </summary>
        static Dictionary<string, ServicesOrderEnum> ServicesOrderValueKey = EnumExtensions.GetAttributeValueKeyDictionary(default(ServicesOrderEnum))
                                                                                           .Where(kvp => !kvp.Key.IsNullOrEmpty())
                                                                                           .ToDictionary(kvp => kvp.Key, kvp => (ServicesOrderEnum)kvp.Value);
        #endregion Class implementation
    }
}
