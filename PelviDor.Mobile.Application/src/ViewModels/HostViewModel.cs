/*
 * Acts as a shell screen that hosts another PelviDorViewModel and forwards most interactions to
 * it: barcode results, scanner state, the promoted action, service list options and execution
 * cancelation go to the hosted screen when one is set, and otherwise fall back to the base
 * behavior. OnHostedViewShownAsync must be called when a hosted screen appears; it stores that
 * screen and keeps the menu-visibility flag in step in both directions. The host also owns the
 * driver's side menu: OnMenuShownAsync rebuilds MainMenuOptions from the menu options provider,
 * and ProcessOptionAsync turns toolbar entries and main menu options into navigation. Incoming
 * notification JSON decides whether to show the notifications screen, after confirming or
 * canceling a running execution, or, for push counters, which list to open.
 */
using PelviDor.Mobile.Application.Core.Models.Base;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services.Notifications;
using PelviDor.Mobile.Application.Core.ViewModels.G3Notifications;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Business.Logic.StateNotifications;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Application.Core.Models.MenuOptions;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Barcode.Messages;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using MvvmCross.WeakSubscription;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// HostViewModel
    /// </summary>
    public class HostViewModel : PelviDorViewModel
    {
        #region Protected methods

        /// <summary>
        /// Resolved from the IoC container on every read; nothing is cached in this class.
        /// </summary>
        protected IPushNotificationsBuilderService NotificationsBuilderService =>
            Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();

        #endregion

        /// <summary>
        /// The host does not subscribe to the invalid terminal notification.
        /// </summary>
        public override bool SubscribeInvalidTerminalNotification => false;

        /// <summary>
        /// Gets or sets the hosted view model.
        /// </summary>
        /// <value>
        /// The hosted view model.
        /// </value>
        public PelviDorViewModel HostedViewModel { get; set; }

        /// <summary>
        /// Holds the token returned by WeakSubscribe; with MvvmCross weak subscriptions, the
        /// handler stays attached only while this token is referenced.
        /// </summary>
        private IDisposable _hostedViewModelSubscription;

        /// <summary>
        /// Tells the base class to reuse the contextual menu that already exists rather than build
        /// a new one.
        /// </summary>
        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.ReuseExisting;

        /// <summary>
        /// True when the base reports an execution or when the hosted screen implements
        /// IExecutionViewModel. IsExecutionContext and both notification display methods use this
        /// value to decide whether an execution must be canceled first.
        /// </summary>
        protected override bool MustCancelExecution => base.MustCancelExecution || HostedViewModel is IExecutionViewModel;

        /// <summary>
        /// The hosted screen holds the execution, and its view shows the questions of its channel.
        /// </summary>
        protected override string ExecutionQuestionsChannel => HostedViewModel?.ViewModelContext ?? base.ExecutionQuestionsChannel;

        /// <summary>
        /// The host does not subscribe to the deleted database error message.
        /// </summary>
        protected override bool SubscribeNotificationDeletedDatabaseErrorMessage => false;

        /// <summary>
        /// The host does not subscribe to the GPS disabled message.
        /// </summary>
        protected override bool SubscribeNotificationGpsDisabledMessage => false;

        /// <summary>
        /// Gets a value indicating if barcode keys are allowed to be read
        /// </summary>
        public override bool AllowBarcodeReadKeys => HostedViewModel?.AllowBarcodeReadKeys ?? base.AllowBarcodeReadKeys;

        /// <summary>
        /// Gets the type of the barcode read.
        /// </summary>
        /// <value>
        /// The type of the barcode read.
        /// </value>
        public override BarcodeReadTypeEnum BarcodeReadType
        {
            // Reads only from the hosted screen and reports None when nothing is hosted, even if
            // the base holds a value.
            get => HostedViewModel?.BarcodeReadType ?? BarcodeReadTypeEnum.None;
            // The setter writes to both the hosted screen and the base, so the base keeps the last
            // value even while nothing is hosted.
            set
            {
                // Skipped when nothing is hosted, leaving only the base assignment below.
                if (HostedViewModel != null)
                {
                    HostedViewModel.BarcodeReadType = value;
                }
                base.BarcodeReadType = value;
            }
        }

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="HostViewModel" /> class.
        /// </summary>
        /// <param name="servicesFacade">The services facade.</param>
        public HostViewModel(Core.Services.IServicesFacade servicesFacade) : base(servicesFacade)
        {

        }
        #endregion

        #region Public methods & Operators

        /// <summary>
        /// Processes the service list option asynchronous.
        /// </summary>
        /// <param name="selectedOptionId">The selected option identifier.</param>
        /// <returns></returns>
        public override Task<bool> ProcessServiceListOptionAsync(string selectedOptionId)
        {
            // Forwards to the hosted screen when one exists. OnMainMenuOptionAsync reads the
            // returned bool: false means the id was not a service list option.
            if (HostedViewModel != null)
            {
                return HostedViewModel.ProcessServiceListOptionAsync(selectedOptionId);
            }

            // Used only when no screen is hosted.
            return base.ProcessServiceListOptionAsync(selectedOptionId);
        }

        /// <summary>
        /// On hosted view model shown...
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns></returns>
        public Task OnHostedViewShownAsync(PelviDorViewModel viewModel)
        {
            // A null argument clears the hosted screen, so every forwarding member falls back to
            // its base behavior.
            HostedViewModel = viewModel;
            if (HostedViewModel != null)
            {
                // Listens to the hosted screen's property changes so that its menu-visibility
                // changes reach the host; see OnHostedViewModelPropertyChanged.
                _hostedViewModelSubscription = HostedViewModel.WeakSubscribe(OnHostedViewModelPropertyChanged);
                // Pushes the host's current menu state down, so the new screen starts with the
                // same visibility as the shell.
                HostedViewModel.IsMenuOptionsVisible = IsMenuOptionsVisible;
            }

            // Refresh promoted action to display it at correct time
            RaisePropertyChanged(() => PromotedAction);
            // Notifies bindings of the new hosted screen.
            RaisePropertyChanged(() => HostedViewModel);
            // Completes synchronously; the bool result is returned as a plain Task.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Mirrors the hosted screen's menu visibility upward. Together with the downward copies in
        /// OnHostedViewShownAsync and OnIsMenuOptionsVisibleChangedAsync, this keeps both flags
        /// equal.
        /// </summary>
        private void OnHostedViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only this property name is acted upon; any other change from the hosted screen is
            // ignored.
            if (e.PropertyName == nameof(IsMenuOptionsVisible))
            {
                IsMenuOptionsVisible = HostedViewModel.IsMenuOptionsVisible;
            }
        }

        /// <summary>
        /// Cancels the execution asynchronous.
        /// </summary>
        /// <param name="gotoMain">if set to <c>true</c> [gotomain].</param>
        /// <returns></returns>
        public override Task<bool> CancelExecutionAsync(bool gotoMain)
        {
            // Cancelation is delegated entirely to the hosted screen, which receives the gotoMain
            // flag unchanged.
            if (HostedViewModel != null)
            {
                return HostedViewModel.CancelExecutionAsync(gotoMain);
            }

            // Nothing is hosted, so nothing is canceled; false is returned without calling the
            // base.
            return Task.FromResult(false);
        }
        #endregion

        #region Interface overrides

        /// <summary>
        /// The base closes the menu first, and the hosted screen's flag is then cleared so it does
        /// not keep showing its menu state.
        /// </summary>
        protected override async Task CloseMenuAfterEnsuringExecutionCancelationAsync()
        {
            await base.CloseMenuAfterEnsuringExecutionCancelationAsync();
            if (HostedViewModel != null)
            {
                HostedViewModel.IsMenuOptionsVisible = false;
            }
        }

        /// <summary>
        /// Processes the promoted action.
        /// </summary>
        /// <returns></returns>
        public override Task OnPromotedActionAsync()
        {
            // The promoted action belongs to the hosted screen when one exists; otherwise the base
            // runs it.
            if (HostedViewModel != null)
            {
                return HostedViewModel.OnPromotedActionAsync();
            }

            return base.OnPromotedActionAsync();
        }

        /// <summary>
        /// Runs after the host's own flag changes and copies the new value down to the hosted
        /// screen.
        /// </summary>
        public override async Task OnIsMenuOptionsVisibleChangedAsync()
        {
            await base.OnIsMenuOptionsVisibleChangedAsync();
            if (HostedViewModel != null)
            {
                // Keeps the hosted screen's flag equal to the host's after the base has handled
                // the change.
                HostedViewModel.IsMenuOptionsVisible = IsMenuOptionsVisible;
            }
        }

        /// <summary>
        /// Method to check if the current view model is inside a notifications context.
        /// </summary>
        /// <returns></returns>
        public bool IsNotificationViewModelContext() => HostedViewModel is G3NotificationsViewModel;

        /// <summary>
        /// Method to check if the current view model has some execution.
        /// </summary>
        /// <returns></returns>
        public bool IsExecutionContext() => MustCancelExecution;

        /// <summary>
        /// Displays the message notification.
        /// </summary>
        /// <param name="content">The message content.</param>
        public async Task ShowG3NotificationAsync(string content)
        {
            // The JSON text becomes a NotificationContent. When deserialization yields null, for
            // example from the literal null, the method does nothing.
            NotificationContent notificationContent = JsonConvert.DeserializeObject<NotificationContent>(content);
            if (notificationContent != null)
            {
                // When notifications are already on screen, the new one replaces what the user is
                // looking at, so confirmation is asked first.
                if (HostedViewModel is G3NotificationsViewModel)
                {
                    // Already showing notifications, process message
                    string message = TextSource.GetText("Message_Question_ConfirmLooseCaptureChanges");

                    // This question is published without a channel argument, unlike the one below
                    // that uses ExecutionQuestionsChannel.
                    NotificationGenericQuestionResult result = (await NotificationManager.PublishGenericQuestionNotificationAsync(
                            message, NotificationTwoWayAnswersGroupEnum.YesNo)) as
                        NotificationGenericQuestionResult;
                    // Only an explicit Yes forwards the notification. A No answer, a null result
                    // or a result of another type drops it silently.
                    if (result != null && result.Answer == NotificationTwoWayAnswersEnum.Yes)
                    {
                        // The hosted screen receives the parsed content and updates in place; no
                        // navigation happens.
                        await ((G3NotificationsViewModel)HostedViewModel).OnNewNotificationArrivedAsync(notificationContent);
                    }
                }
                else
                {
                    // A running execution would be lost by navigating away, so the user must
                    // approve canceling it before the notifications screen opens.
                    if (MustCancelExecution)
                    {
                        // The same confirmation text as above, but this time asked on the hosted
                        // screen's question channel.
                        string message = TextSource.GetText("Message_Question_ConfirmLooseCaptureChanges");

                        // Published on ExecutionQuestionsChannel so the question appears in the
                        // view of the hosted screen that holds the execution.
                        NotificationGenericQuestionResult result =
                            (await NotificationManager.PublishGenericQuestionNotificationAsync(
                                message, NotificationTwoWayAnswersGroupEnum.YesNo, ExecutionQuestionsChannel)) as
                            NotificationGenericQuestionResult;
                        // Yes cancels the execution and then falls through to the navigation
                        // below; any other result returns without navigating, leaving the
                        // execution running.
                        if (result != null && result.Answer == NotificationTwoWayAnswersEnum.Yes)
                        {
                            // Cancel task execution
                            await this.CancelCurrentExecutionAsync(true, ViewModelContext);
                        }
                        else
                            return;
                    }

                    // Navigate to message viewModel
                    await this.NavigateAsync<G3NotificationsViewModel, NotificationsParameters>(new NotificationsParameters()
                    {
                        NotificationContent = notificationContent,
                        Content = content
                    });
                }
            }
        }

        /// <summary>
        ///  Displays the message notification from a push notification
        /// </summary>
        public async Task ShowG3NotificationFromPushNotificationAsync(string content)
        {
            // A push-notification variant of ShowG3NotificationAsync that asks no questions,
            // because the user has already acted on the push notification.
            NotificationContent notificationContent = JsonConvert.DeserializeObject<NotificationContent>(content);
            if (notificationContent != null)
            {
                // When notifications are already shown, the content is forwarded to that screen
                // without confirmation.
                if (HostedViewModel is G3NotificationsViewModel)
                {
                    // Already showing notifications, process message
                    await ((G3NotificationsViewModel)HostedViewModel).OnNewNotificationArrivedAsync(notificationContent);
                }
                else
                {
                    // A running execution is canceled without asking, unlike the confirmation path
                    // in ShowG3NotificationAsync.
                    if (MustCancelExecution)
                    {
                        // This goes through this class's override, so it reaches the hosted
                        // screen's CancelExecutionAsync with gotoMain set.
                        await CancelExecutionAsync(true);
                    }

                    // Navigate to message viewModel
                    await this.NavigateAsync<G3NotificationsViewModel, NotificationsParameters>(new NotificationsParameters()
                    {
                        NotificationContent = notificationContent,
                        Content = content
                    });
                }
            }
        }

        /// <summary>
        /// Asynchronous execution when the push notification is processed at main screen
        /// </summary>
        /// <param name="pushNotificationContent">Push notification content</param>
        public async Task OnPushNotificationClickAsync(string pushNotificationContent)
        {
            // All steps run inside DoWorkAsync under the loading busy text.
            await this.DoWorkAsync(async () =>
            {
                // The business logic is started before any navigation: the bootstrapper runs only
                // its final tasks and then the login, so the target screens find a logged-in
                // session.
                IBusinessLogicBootstrapper logic = Mvx.IoCProvider.Resolve<IBusinessLogicBootstrapper>();
                // Must be set before StartupBusinessLogicAndLoginAsync so the startup uses the
                // final-tasks-only mode.
                logic.SetInitializationMode(AppInitializeModeEnum.FinalTasksOnly);
                await logic.StartupBusinessLogicAndLoginAsync();

                // The contextual options are built after login because
                // UpdateAvailableContextCommands depends on LoggedUser.UserLoggedIn.
                await CreateContextualOptionsAsync();

                // Get Json data
                PushNotificationCounters counters = JsonConvert.DeserializeObject<PushNotificationCounters>(pushNotificationContent);
                // When deserialization yields null, the app starts and logs in but navigates
                // nowhere.
                if (counters != null)
                {
                    bool runningTask = IsExecutionContext();
                    // Only the first matching branch runs, in this priority: late deliveries or
                    // pickings, late tasks, new deliveries or pickings, new tasks, then messages.
                    // For example, LateTasksCount 2 with NewDeliveriesCount 5 opens the tasks list
                    // as Pendent. When every counter is 0, no navigation happens.
                    if (counters.LateDeliveriesCount > 0 || counters.LatePickingsCount > 0)
                    {
                        // Load accordingly definitions
                        await EnsureExecutionIsCanceledAsync(async () =>
                        {
                            // Get the services profile definitions
                            IEnumerable<ServiceListDefinition> profileDefinitions = await ServicesListsDefintions.GetProfileDefinitionsAsync();

                            // Get the profile to open on a push notification
                            ServiceListDefinition targetProfile = profileDefinitions.FirstOrDefault(s => s.NavigateToServicesLateOnPushNotification());

                            // We navigate to that profile, or to the first one to come back
                            await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters()
                            {
                                NavigationParameters = new MainViewModelNavigationParameters
                                {
                                    ViewId = targetProfile?.Id ?? 
                                             profileDefinitions.FirstOrDefault().Id
                                }
                            });
                        }, true);
                    }
                    else if (counters.LateTasksCount > 0)
                    {
                        // Clears the navigation stack so the tasks screen becomes the root. This
                        // branch is not wrapped in EnsureExecutionIsCanceledAsync.
                        await this.NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.Pendent }, NavigationStackModeEnum.Clear);

                    }
                    else if (counters.NewDeliveriesCount > 0 || counters.NewPickingsCount > 0)
                    {
                        // Load accordingly definitions
                        await EnsureExecutionIsCanceledAsync(async () =>
                        {
                            // Get the services profile definitions
                            IEnumerable<ServiceListDefinition> profileDefinitions = await ServicesListsDefintions.GetProfileDefinitionsAsync();

                            // Get the profile to open on a push notification
                            ServiceListDefinition targetProfile = profileDefinitions.FirstOrDefault(s => s.NavigateToServicesLateOnPushNotification());

                            // We navigate to that profile, or to the first one to come back
                            await this.NavigateAsync<MainViewModel, MainParameters>(new MainParameters()
                            {
                                NavigationParameters = new MainViewModelNavigationParameters
                                {
                                    ViewId = targetProfile?.Id ??
                                             profileDefinitions.FirstOrDefault().Id
                                }
                            });
                        }, true);
                    }
                    else if (counters.NewTasksCount > 0)
                    {
                        // Same screen as the late-tasks branch, but with MessageType Pending and
                        // the stack cleared.
                        await this.NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.Pending }, NavigationStackModeEnum.Clear);
                    }
                    else if (counters.MessagesCount > 0)
                    {
                        // Opens the messages list with MessageType Message and clears the stack.
                        await this.NavigateAsync<MessagesViewModel, MessagesParameters>(new MessagesParameters { MessageType = MessageTypeEnum.Message }, NavigationStackModeEnum.Clear);
                    }
                }
            }, TextSource.GetText("Message_Busy_Loading"));
        }

        /// <summary>
        /// Asynchronous execution when the action read all is click
        /// </summary>
        public async Task OnPushNotificationActionReadAllClickAsync()
        {
            // The read-all action is handled by the push notifications builder service, shown
            // under the loading busy text.
            await this.DoWorkAsync(async () =>
            {
                await NotificationsBuilderService.OnPushNotificationActionReadAllClickAsync();
            }, TextSource.GetText("Message_Busy_Loading"));
        }

        #endregion

        #region Driver's main menu

        /// <summary>
        /// Starts as an empty list so that the lookup in ProcessOptionAsync finds nothing, rather
        /// than failing, before the menu is first shown.
        /// </summary>
        private IList<MenuOptionsGroupItem> _mainMenuOptions = new List<MenuOptionsGroupItem>();

        /// <summary>
        /// The driver's main menu (the side menu): the options the profile parameters turn on,
        /// grouped by their category; read again each time the menu is shown.
        /// </summary>
        public IList<MenuOptionsGroupItem> MainMenuOptions
        {
            // Replaced as a whole by OnMenuShownAsync rather than edited in place.
            get => _mainMenuOptions;
            // SetProperty raises the change only when a different list reference is assigned.
            private set => SetProperty(ref _mainMenuOptions, value);
        }

        /// <summary>
        /// While the main menu is shown, the toolbar offers the configuration, the sync and the log
        /// off.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Adds three toolbar entries to the base options. Each is routed through
            // ProcessOptionCommand to ProcessOptionAsync.
            var options = base.CreateProvidedContextCommands();
            options.Add(new OptionExtended(Constants.OPTIONBASE_CONFIGURATION, TextSource.GetText(Constants.OPTIONBASE_CONFIGURATION.ResourceKey), ProcessOptionCommand));
            options.Add(new OptionExtended(Constants.OPTIONBASE_FORCESYNC, TextSource.GetText(Constants.OPTIONBASE_FORCESYNC.ResourceKey), ProcessOptionCommand));
            options.Add(new OptionExtended(Constants.OPTIONBASE_LOGOFF, TextSource.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey), ProcessOptionCommand));
            return options;
        }

        /// <summary>
        /// Makes the three toolbar entries from CreateProvidedContextCommands visible only while
        /// the side menu is open and a user is logged in.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Constants.MENUITEMID_ ids are used here, while the options were created with
            // Constants.OPTIONBASE_ values.
            foreach (var optionId in new[] { Constants.MENUITEMID_CONFIGURATION, Constants.MENUITEMID_FORCESYNC, Constants.MENUITEMID_LOGOFF })
            {
                AvailableContextCommands.SafeUpdateOption(optionId, o =>
                {
                    // Hidden whenever the menu is closed or nobody is logged in, but always
                    // enabled.
                    o.IsActive = IsMenuOptionsVisible && LoggedUser.UserLoggedIn;
                    o.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Resolves an option in this order: the fixed toolbar ids, then any main menu option with
        /// a matching Id, and finally the base handling.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                // Configuration cancels any running execution first, then closes the menu and
                // opens the configuration screen.
                case Constants.MENUITEMID_CONFIGURATION:
                    await EnsureExecutionIsCanceledAsync(async () =>
                    {
                        await OnMenuHiddenAsync();
                        // Passes the current Mode and the logged user's name; the name is null
                        // when no user object is set.
                        await this.NavigateAsync<ConfigurationViewModel, ConfigurationParameters>(new ConfigurationParameters { Mode = Mode, User = LoggedUser.User?.Username });
                    }, true);
                    return true;

                // Closes the menu and starts a sync without canceling any execution.
                case Constants.MENUITEMID_FORCESYNC:
                    await OnMenuHiddenAsync();
                    (await Synchronization.Instance).ForceSync();
                    return true;

                // Log-off runs only after EnsureExecutionIsCanceledAsync; see LogoffAsync for the
                // order of its steps.
                case Constants.MENUITEMID_LOGOFF:
                    await EnsureExecutionIsCanceledAsync(LogoffAsync, true);
                    return true;
            }

            // Flattens all groups and takes the first child with this Id. Before the menu has been
            // shown, the list is empty, so this is null.
            var mainMenuOption = MainMenuOptions.SelectMany(g => g.ChildrenAsObservable).FirstOrDefault(o => o.Id == selectedOptionId);
            if (mainMenuOption != null)
            {
                // The option is handled here, and true stops the base from processing the same id.
                await OnMainMenuOptionAsync(mainMenuOption);
                return true;
            }

            // Reached only for ids matched neither above nor in the main menu.
            return await base.ProcessOptionAsync(selectedOptionId);
        }

        /// <summary>
        /// Ends the driver's session and goes back to the login screen.
        /// </summary>
        private async Task LogoffAsync()
        {
            // Closes the menu, logs off under the busy indicator, then opens login. Navigating
            // last makes the login screen appear only after the session has ended.
            await OnMenuHiddenAsync();
            // The logoff receives the general configuration, the barcode reader and the Bluetooth
            // manager.
            await DoWorkAsync(() => LoggedUser.LogoffUserAsync(GeneralConfiguration, BarcodeReader, ServicesFacade.BluetoothManager), TextSource.GetText("Message_Busy_Processing"));
            // Uses ClearFirst stack mode for the login navigation.
            await this.NavigateAsync<LoginViewModel, LoginParameters>(new LoginParameters(), NavigationStackModeEnum.ClearFirst);
        }

        /// <summary>
        /// The main menu is shown: its options are read again (the hosted screen reads its service
        /// lists too).
        /// </summary>
        public override async Task OnMenuShownAsync()
        {
            // The base runs first, then the hosted screen reacts to the menu before the options
            // are rebuilt.
            await base.OnMenuShownAsync();

            if (HostedViewModel != null)
            {
                await HostedViewModel.OnMenuShownAsync();
            }

            // With no user logged in, MainMenuOptions keeps whatever it held before.
            if (!LoggedUser.UserLoggedIn)
            {
                return;
            }

            // The provider is resolved and queried on every menu opening, so changes in the
            // profile appear the next time the menu is shown.
            var options = (await Mvx.IoCProvider.Resolve<IMenuOptionsProvider>().GetMenuOptionsAsync()).ToList();
            foreach (var option in options)
            {
                // Each option is refreshed first and then forced active and enabled, whatever
                // UpdateAsync set.
                await option.UpdateAsync();
                option.IsActive = true;
                option.IsEnabled = true;
                (option as ProfileMenuOptionBase)?.SetProcessCommand(ProcessOptionCommand);
            }

            // Groups are formed by category and ordered by the enum's value. For example, options
            // in categories with values 2 and 0 produce the group for 0 first. Each group's id is
            // the category name and its last argument is the numeric value.
            MainMenuOptions = options.GroupBy(o => o.Category).OrderBy(g => g.Key)
                                     .Select(g => new MenuOptionsGroupItem(g.Key.ToString(), CategoryTitle(g.Key), g.ToList(), null, ProcessOptionCommand, (int)g.Key) { IsActive = true, IsEnabled = true })
                                     .ToList();
        }

        /// <summary>
        /// The title of a group of the main menu: its category's text, else the category's name.
        /// </summary>
        private string CategoryTitle(ProfileParameterCategoryEnum category)
        {
            // A category with no string value gets no lookup. An empty or null text from
            // TextSource also falls back to the enum member's name below.
            var title = category.GetStringValue() == null ? null : TextSource.GetText(category.GetStringValue());
            return string.IsNullOrEmpty(title) ? category.ToString() : title;
        }

        /// <summary>
        /// The base hides the menu first, and then the hosted screen is told.
        /// </summary>
        public override async Task OnMenuHiddenAsync()
        {
            await base.OnMenuHiddenAsync();

            // Without a hosted screen, only the base handling runs.
            if (HostedViewModel != null)
            {
                await HostedViewModel.OnMenuHiddenAsync();
            }
        }

        /// <summary>
        /// Opens the screen of a main menu option: a service list on the main screen, else the screen
        /// its profile parameter turns on.
        /// </summary>
        private async Task OnMainMenuOptionAsync(IOption option)
        {
            // Runs only after EnsureExecutionIsCanceledAsync allows it.
            await EnsureExecutionIsCanceledAsync(async () =>
            {
                // The menu closes (the screens shown leave its state) before the option's screen opens.
                await OnMenuHiddenAsync();
                // Service lists take precedence. Only when the hosted screen or base reports
                // false, and the id parses as a ProfileParameterEnum name ignoring case, does the
                // profile navigation run. An id matching neither does nothing.
                if (!await ProcessServiceListOptionAsync(option.Id) && Enum.TryParse(option.Id, true, out ProfileParameterEnum parameter))
                {
                    await NavigateToMainMenuOptionAsync(parameter);
                }
            }, true);
        }

        /// <summary>
        /// Maps a profile parameter to its screen. Parameters outside this switch fall through to
        /// the self-assignment lookup.
        /// </summary>
        private Task NavigateToMainMenuOptionAsync(ProfileParameterEnum parameter)
        {
            // MessageMobileView and MessageMobileViewNew share one target, and the Routes cases
            // differ only in ManagementType.
            switch (parameter)
            {
                case ProfileParameterEnum.DailyStatistics:
                    return this.NavigateAsync<StatisticsViewModel>();
                case ProfileParameterEnum.OperationsHistory:
                    return this.NavigateAsync<OperationsHistoryViewModel>();
                case ProfileParameterEnum.ToDoListMobileView:
                    return this.NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.Task });
                case ProfileParameterEnum.WorkTracking:
                    return this.NavigateAsync<TasksViewModel, TasksParameters>(new TasksParameters { MessageType = MessageTypeEnum.LateTask });
                case ProfileParameterEnum.MessageMobileView:
                case ProfileParameterEnum.MessageMobileViewNew:
                    return this.NavigateAsync<MessagesViewModel, MessagesParameters>(new MessagesParameters { MessageType = MessageTypeEnum.PENDIENTES });
                case ProfileParameterEnum.AllowDeliveryWithManifest:
                    return this.NavigateAsync<ManifestDeliveriesViewModel>();
                case ProfileParameterEnum.ExpectedPackagesQueryCourier:
                    return this.NavigateAsync<ServicesConfirmationViewModel, ServicesConfirmationParameters>(new ServicesConfirmationParameters());
                case ProfileParameterEnum.NoProfile:
                    return this.NavigateAsync<AboutViewModel, AboutParameters>(new AboutParameters());
                case ProfileParameterEnum.PackageConsultation:
                    return this.NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(new ServicesDetailParameters { Mode = InitializeModeEnum.First, ExecutionMode = ExecutionModeEnum.Online, IsOnline = true });
                case ProfileParameterEnum.ZPlataformLDMVehicleEntryCollector:
                    return this.NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters { ManagementType = RouteTypeEnum.Entry });
                case ProfileParameterEnum.ZPlatformLDMVehicleExitCollector:
                    return this.NavigateAsync<RoutesViewModel, RoutesParameters>(new RoutesParameters { ManagementType = RouteTypeEnum.Exit });
            }

            // For example, ProfileParameterEnum.AssignDeliveries gives AutoAssignDelivery, which
            // opens SelfAssignViewModel with Mode First.
            var assignmentType = SelfAssignmentTypeOf(parameter);
            if (assignmentType != null)
            {
                return this.NavigateAsync<SelfAssignViewModel, SelfAssignParameters>(new SelfAssignParameters { Mode = InitializeModeEnum.First, AssignmentType = assignmentType.Value });
            }

            // A parameter with no screen and no assignment type completes without navigating.
            return Task.CompletedTask;
        }

        /// <summary>
        /// The self-assignment a main menu option opens: the assignment type (015's
        /// AssignmentTypeFactory) that does what the option's title names; null for the others.
        /// </summary>
        private static ServiceAssignmentTypeEnum? SelfAssignmentTypeOf(ProfileParameterEnum parameter) => parameter switch
        {
            ProfileParameterEnum.ZPlataformCardReader => ServiceAssignmentTypeEnum.Platform,
            ProfileParameterEnum.TakeAndAssignDeliveries => ServiceAssignmentTypeEnum.PickAndAssignDeliveryForDistribution,
            ProfileParameterEnum.ArrivalFromPlatform => ServiceAssignmentTypeEnum.ArrivalFromPlatform,
            ProfileParameterEnum.ReceiveAndAssginDeliveries => ServiceAssignmentTypeEnum.ReceiveAndAssignDeliveryForDistribution,
            ProfileParameterEnum.AssignDeliveries => ServiceAssignmentTypeEnum.AutoAssignDelivery,
            ProfileParameterEnum.ReopenedPackagesDeliveryCourier => ServiceAssignmentTypeEnum.ReopenDeliveries,
            ProfileParameterEnum.PackagesDeliveryCourier => ServiceAssignmentTypeEnum.MarkDeliveries,
            ProfileParameterEnum.AssignInPointCorner => ServiceAssignmentTypeEnum.AssignInPointCorner,
            ProfileParameterEnum.PointCornerRemovalCourier => ServiceAssignmentTypeEnum.RemoveFromPointCorner,
            ProfileParameterEnum.TakeFromPointCornerDelivery => ServiceAssignmentTypeEnum.DepartureToPointCornerDestination,
            ProfileParameterEnum.DepositDeliveryInPointCorner => ServiceAssignmentTypeEnum.DepositDeliveriesInPointCorner,
            ProfileParameterEnum.ConfirmDeliveries => ServiceAssignmentTypeEnum.ConfirmationDeliveries,
            ProfileParameterEnum.ArrivalFromPointCornerDelivery => ServiceAssignmentTypeEnum.ArrivalFromPointCornerDestination,
            ProfileParameterEnum.ZPlatformAssignCollector => ServiceAssignmentTypeEnum.AutoAssignPicking,
            ProfileParameterEnum.ZPlatformConfirmation => ServiceAssignmentTypeEnum.ConfirmationPickings,
            ProfileParameterEnum.ZPlatformLDMDepartureCollector => ServiceAssignmentTypeEnum.DepartureToPlatform,
            ProfileParameterEnum.ZPlataformLDMArrivalCollector => ServiceAssignmentTypeEnum.ArrivalToPlatform,
            ProfileParameterEnum.ZPlatformCollectedPackageCollector => ServiceAssignmentTypeEnum.MarkPickings,
            ProfileParameterEnum.AutomaticInPointCornerAssignCollector => ServiceAssignmentTypeEnum.AssignPickingsInPointCorner,
            ProfileParameterEnum.AutomaticInPointCornerRemovalCollector => ServiceAssignmentTypeEnum.RemovePickingsFromPointCorner,
            ProfileParameterEnum.AutomaticInPointCornerArrivalCollector => ServiceAssignmentTypeEnum.ArrivalFromPointCornerOrigin,
            ProfileParameterEnum.PickupMileageFranchise => ServiceAssignmentTypeEnum.MarkServices,
            ProfileParameterEnum.UpdatePackagesDeliveryCourier => ServiceAssignmentTypeEnum.RegressionStates,
            ProfileParameterEnum.ZPlatformStepOverCollector => ServiceAssignmentTypeEnum.PassThroughPlatform,
            ProfileParameterEnum.ZPlatformReview => ServiceAssignmentTypeEnum.ReviewInPlatform,
            ProfileParameterEnum.WithholdInPlatform => ServiceAssignmentTypeEnum.WithholdInPlatform,
            ProfileParameterEnum.ZPlatformPreClassification => ServiceAssignmentTypeEnum.PreClassifyPlatform,
            ProfileParameterEnum.AutomaticTransitMarking => ServiceAssignmentTypeEnum.MarkTransit,
            ProfileParameterEnum.VehicleLoadInPlatform => ServiceAssignmentTypeEnum.LoadVehicle,
            ProfileParameterEnum.VehicleUnloadInPlatform => ServiceAssignmentTypeEnum.UnloadVehicle,
            _ => null,
        };

        #endregion

        #region Barcode management
        /// <summary>
        /// Indicates if this viewmodel can capture barcodes
        /// </summary>
        /// <returns></returns>
        protected override bool HasBarcodeReader => true;

        /// <summary>
        /// Gets a value indicating whether this instance can change barcode read type.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can change barcode read type; otherwise, <c>false</c>.
        /// </value>
        public override bool CanChangeBarcodeReadType => HostedViewModel?.CanChangeBarcodeReadType ?? false;

        /// <summary>
        /// Raises the bar code result asynchronous.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        public override Task OnBarcodeResultAsync(NotificationScannerReadResultMessage msg)
        {
            // Scanned codes go to the hosted screen. The host handles them only when nothing is
            // hosted.
            if (HostedViewModel != null)
            {
                return HostedViewModel.OnBarcodeResultAsync(msg);
            }

            return base.OnBarcodeResultAsync(msg);
        }

        /// <summary>
        /// Called when [scanner enabled asynchronous].
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
        public override Task OnScannerEnabledAsync(NotificationScannerEnableResultMessage msg)
        {
            // Scanner enable results follow the same routing as barcode results.
            if (HostedViewModel != null)
            {
                return HostedViewModel.OnScannerEnabledAsync(msg);
            }

            return base.OnScannerEnabledAsync(msg);
        }
        #endregion
    }
}
