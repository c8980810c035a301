using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Messages;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Media.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using MvvmCross.Commands;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Core.Models.Base;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Plugins.GpsStatus.Core;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Plugins.Image;
using PelviDor.Mobile.Business.Logic.AppCenter;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Assistants;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Plugins.Bluetooth.Core;

namespace PelviDor.Mobile.Application.ViewModels.Base
{
    /// <summary>
    /// Base of the app's screens: the services they share (through <see cref="IServicesFacade"/>),
    /// the common contextual options, the barcode reading (single or continuous), the submit and
    /// cancel of the execution worked on the screen, and the analytics of screens and options.
    /// </summary>
    public abstract class PelviDorViewModel : ContextualMenuViewModel
    {
        #region Menu item identifiers

        protected const string MENUITEMID_ADDINCIDENT = Constants.MENUITEMID_ADDINCIDENT;
        protected const string MENUITEMID_ADDPHOTOS = Constants.MENUITEMID_ADDPHOTOS;
        protected const string MENUITEMID_ADVANCE = Constants.MENUITEMID_ADVANCE;
        protected const string MENUITEMID_BARCODE = Constants.MENUITEMID_BARCODE;
        protected const string MENUITEMID_BARCODEREADTYPE = Constants.MENUITEMID_BARCODEREADTYPE;
        protected const string MENUITEMID_CONFIRM = Constants.MENUITEMID_CONFIRM;
        protected const string MENUITEMID_ENVELOPE = Constants.MENUITEMID_ENVELOPE;
        protected const string MENUITEMID_REFRESH = Constants.MENUITEMID_REFRESH;
        protected const string MENUITEMID_REMOVESERVICE = Constants.MENUITEMID_REMOVESERVICE;
        protected const string MENUITEMID_REOPENDELIVERIES = Constants.MENUITEMID_REOPENDELIVERIES;
        protected const string MENUITEMID_REVIEWINPLATFORM = Constants.MENUITEMID_REVIEWINPLATFORM;
        protected const string MENUITEMID_TAKEPHOTO = Constants.MENUITEMID_TAKEPHOTO;
        protected const string MENUITEMID_VIEWSERVICESLIST = Constants.MENUITEMID_VIEWSERVICESLIST;
        protected const string MENUITEMID_WITHOLDINPLATFORM = Constants.MENUITEMID_WITHOLDINPLATFORM;

        #endregion

        #region Attributes

        private BarcodeReadTypeEnum _barcodeReadType = BarcodeReadTypeEnum.Normal;

        private PromotedActionDefinition _promotedAction;

        #endregion

        #region Common options

        /// <summary>
        /// The options most screens offer; their labels are read from the text source when the
        /// view model is built.
        /// </summary>
        protected readonly OptionExtended OPTION_ADDPHOTOS;
        protected readonly OptionExtended OPTION_ADVANCE;
        protected readonly OptionExtended OPTION_BARCODE;
        protected readonly OptionExtended OPTION_BARCODEREADTYPE;
        protected readonly OptionExtended OPTION_CANCEL;
        protected readonly OptionExtended OPTION_CONFIRM;
        protected readonly OptionExtended OPTION_SEARCH;

        #endregion

        #region Properties

        /// <summary>
        /// Shared by every screen: whether the screen is shown rotated (the signature pad turns it).
        /// </summary>
        public static bool DisplayRotated { get; set; }

        protected IServicesFacade ServicesFacade { get; }

        protected IBusinessLogicBootstrapper BusinessLogicBootstrapper => ServicesFacade.BusinessLogicBootstrapper;

        protected IGpsManager GpsManager => ServicesFacade.GpsManager;

        protected ILoggedUser LoggedUser => ServicesFacade.LoggedUser;

        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory => ServicesFacade.ParametersManagerFactory;

        protected IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory => ServicesFacade.ProfileParametersFactory;

        protected IAsyncLoadableFactory<IUsualExpressionsManager> UsualExpressionsFactory => ServicesFacade.UsualExpressionsFactory;

        public IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesFactory => ServicesFacade.ServiceReturnTypesFactory;

        protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory => ServicesFacade.CredentialsListFactory;

        protected IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory => ServicesFacade.AllOperationTypesFactory;

        protected IConfigurationServiceLoader ConfigurationServiceLoader => ServicesFacade.ConfigurationServiceLoader;

        protected IAllServiceListsDefinitions ServicesListsDefintions => ServicesFacade.ServicesListsDefinitions;

        public IAllServiceListsDefinitions AllServiceListsDefinitions => ServicesFacade.AllServiceListsDefinitions;

        protected IGeneralConfiguration GeneralConfiguration => ServicesFacade.GeneralConfiguration;

        protected IAnalyticsManager AnalyticsManager => ServicesFacade.AnalyticsManager;

        protected IDevice Device => ServicesFacade.Device;

        protected IBarcodeReader BarcodeReader => ServicesFacade.BarcodeReader;

        public IStorageManager StorageManager => Mvx.IoCProvider.Resolve<IStorageManager>();

        protected IMediaPicker MediaPicker => Mvx.IoCProvider.Resolve<IMediaPicker>();

        /// <summary>
        /// How the screen was opened (from the main list, from a detail...), handed on to the
        /// screens it opens.
        /// </summary>
        public InitializeModeEnum Mode { get; set; }

        /// <summary>
        /// The channel of the screen's notifications: its presentation's context when it has one.
        /// </summary>
        public string ViewModelContext => Presentation?.Context ?? Constants.NOTIFICATIONCHANNEL_DEFAULT;

        /// <summary>
        /// The presentation whose submit and cancel the screen drives; none by default.
        /// </summary>
        protected virtual PresentationBase Presentation => null;

        /// <summary>
        /// The channel in which the driver is asked to give up the execution: that of the screen
        /// holding it, whose view shows its questions.
        /// </summary>
        protected virtual string ExecutionQuestionsChannel => ViewModelContext;

        /// <summary>
        /// Single reading stops the scanner after each code; continuous reading keeps it on.
        /// </summary>
        public virtual BarcodeReadTypeEnum BarcodeReadType
        {
            get => _barcodeReadType;
            set => SetProperty(ref _barcodeReadType, value);
        }

        public virtual bool CanChangeBarcodeReadType => true;

        /// <summary>
        /// Whether the screen listens to the scanner's results.
        /// </summary>
        protected virtual bool HasBarcodeReader => true;

        /// <summary>
        /// Whether the device's scan keys start a read on this screen.
        /// </summary>
        public virtual bool AllowBarcodeReadKeys => HasBarcodeReader;

        /// <summary>
        /// Toggles the scanner (starts a read, or stops the running one).
        /// </summary>
        public IMvxCommand BarcodeToggleCommand { get; }

        /// <summary>
        /// Starts a read of the scanner.
        /// </summary>
        public IMvxCommand BarcodeCommand { get; }

        /// <summary>
        /// Switches between single and continuous reading, as the read type option does, on
        /// screens where the read type may change.
        /// </summary>
        public IMvxCommand BarcodeTypeCommand { get; }

        /// <summary>
        /// Goes back to the main list (see <see cref="OnGoToMain"/>).
        /// </summary>
        public IMvxCommand GoToMainCommand { get; }

        /// <summary>
        /// The signed-in user as the menu shows it: user name and franchise; empty with nobody
        /// signed in.
        /// </summary>
        public string UserInfo
            => LoggedUser.UserLoggedIn && LoggedUser.User != null
                ? $"{LoggedUser.User.Username} ({LoggedUser.User.StoreID})"
                : string.Empty;

        /// <summary>
        /// The group left expanded in the service lists, shared by the screens; a login with full
        /// sync clears it.
        /// </summary>
        public static string ExpandedGroupId { get; set; }

        /// <summary>
        /// Whether the services and the payment of the execution may still change: not while its
        /// mobile payment is pending or confirmed.
        /// </summary>
        public bool AllowPaymentDataChange
        {
            get
            {
                var state = CurrentExecution.Instance.Execution?.PaymentInfo?.State;
                return state != MobilePaymentStateEnum.Pending && state != MobilePaymentStateEnum.Confirmed;
            }
        }

        /// <summary>
        /// Whether the execution in progress was restored after the app restarted.
        /// </summary>
        protected bool ExecutionWasReloaded => CurrentExecution.Instance.ExecutionWasReloaded;

        /// <summary>
        /// Whether leaving the screen loses an execution in progress.
        /// </summary>
        protected virtual bool MustCancelExecution => false;

        public virtual bool SubscribeInvalidTerminalNotification => true;

        protected virtual bool SubscribeNotificationDeletedDatabaseErrorMessage => true;

        protected virtual bool SubscribeNotificationGpsDisabledMessage => true;

        protected virtual bool AutoLogToolbarItem => true;

        protected virtual bool AutoLogScreenEntered => true;

        /// <summary>
        /// The main action button of the screen, when it has one.
        /// </summary>
        public virtual bool HasPromotedAction => false;

        public PromotedActionDefinition PromotedAction
        {
            get => _promotedAction;
            protected set => SetProperty(ref _promotedAction, value);
        }

        #endregion

        #region Constructor

        protected PelviDorViewModel(IServicesFacade servicesFacade)
        {
            ServicesFacade = servicesFacade ?? throw new ArgumentNullException(nameof(servicesFacade));

            BarcodeToggleCommand = new MvxAsyncCommand(() => BarcodeReader.ToggleAsync(BarcodeReadType == BarcodeReadTypeEnum.Continuous, null, Constants.NOTIFICATIONCHANNEL_DEFAULT));
            BarcodeCommand = new MvxCommand(OnBarcode);
            BarcodeTypeCommand = new MvxAsyncCommand(OnBarcodeTypeAsync);
            GoToMainCommand = new MvxCommand(OnGoToMain);

            OPTION_ADDPHOTOS = CreateOption(Constants.OPTIONBASE_ADDPHOTOS);
            OPTION_ADVANCE = new OptionExtended(Constants.OPTIONBASE_ADVANCE, TextSource.GetText(Constants.OPTIONBASE_ADVANCE.ResourceKey), ProcessOptionCommand, checkable: true);
            OPTION_BARCODE = CreateOption(Constants.OPTIONBASE_BARCODE);
            OPTION_BARCODEREADTYPE = CreateOption(Constants.OPTIONBASE_BARCODEREADTYPE);
            OPTION_CANCEL = CreateOption(Constants.OPTIONBASE_CANCEL);
            OPTION_CONFIRM = CreateOption(Constants.OPTIONBASE_CONFIRM);
            OPTION_SEARCH = CreateOption(Constants.OPTIONBASE_SEARCH);
        }

        private OptionExtended CreateOption(JalvaNex.Libraries.Core.Services.ApplicationContext.Model.OptionBase option)
            => new OptionExtended(option, TextSource.GetText(option.ResourceKey), ProcessOptionCommand);

        #endregion

        #region Lifecycle

        public override async Task Initialize()
        {
            await base.Initialize();

            // The host screen's view model takes the scanners' messages and hands them to the
            // screen it shows (HostViewModel.OnBarcodeResultAsync); a hosted screen that took them
            // too would handle each read twice, and again once it is no longer shown.
            if (HasBarcodeReader && this is HostViewModel)
            {
                SubscribeEvent<NotificationScannerReadResultMessage>(OnBarcodeResultAsync);
                SubscribeEvent<NotificationScannerEnableResultMessage>(OnScannerEnabledAsync);
            }

            if (SubscribeInvalidTerminalNotification)
            {
                SubscribeEvent<Business.Logic.Notifications.NotificationInvalidTerminalMessage>(OnInvalidTerminalAsync);
            }

            if (SubscribeNotificationDeletedDatabaseErrorMessage)
            {
                SubscribeEvent<Libraries.Interfaces.Resources.Local.NotificationDeletedDatabaseErrorMessage>(OnDeletedDatabaseAsync);
            }

            if (SubscribeNotificationGpsDisabledMessage)
            {
                SubscribeEvent<Core.Messages.NotificationGpsDisabledMessage>(OnGpsDisabledAsync);
            }

            if (HasPromotedAction)
            {
                PromotedAction = await CreatePromotedActionAsync();
            }

            if (AutoLogScreenEntered)
            {
                await AnalyticsManager.ScreenEnteredAsync(this, await GetHintForAnalyticsAsync());
            }
        }

        #endregion

        #region Options

        /// <summary>
        /// Adds the option that starts a barcode read (the screen's own one when given).
        /// </summary>
        public void AddBarcodeMenuOption(IList<IOption> options, IOption barcodeOption = null)
        {
            if (HasBarcodeReader)
            {
                options.Add(barcodeOption ?? OPTION_BARCODE);
            }
        }

        /// <summary>
        /// Adds the option that goes on to the next step.
        /// </summary>
        protected virtual void AddAdvanceOption(IList<IOption> options)
        {
            options.Add(OPTION_ADVANCE);
        }

        public virtual Task UpdateAvailableContextCommandsAsync()
        {
            InvokeOnMainThread(UpdateAvailableContextCommands);
            return Task.CompletedTask;
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case MENUITEMID_BARCODE:
                    BarcodeToggleCommand.Execute(null);
                    break;
                case MENUITEMID_BARCODEREADTYPE:
                    if (CanChangeBarcodeReadType)
                    {
                        await ToggleBarcodeReadTypeAsync();
                    }
                    break;
            }

            return await base.ProcessOptionAsync(selectedOptionId);
        }

        /// <summary>
        /// The profile's service lists that the menu offers; read again each time the menu is
        /// shown to a logged-in user.
        /// </summary>
        protected IList<ProfileServicesListMenuOption> ServiceListOptions { get; private set; }

        public override async Task OnMenuShownAsync()
        {
            await base.OnMenuShownAsync();

            if (LoggedUser.UserLoggedIn)
            {
                ServiceListOptions = (await Mvx.IoCProvider.Resolve<IMenuOptionsProvider>().GetMenuOptionsAsync())
                    .OfType<ProfileServicesListMenuOption>()
                    .ToList();
            }
        }

        /// <summary>
        /// Handles an option of the service lists' menu; a screen without service lists handles
        /// none.
        /// </summary>
        public virtual Task<bool> ProcessServiceListOptionAsync(string selectedOptionId) => Task.FromResult(false);

        #endregion

        #region Barcode

        /// <summary>
        /// Switches between single and continuous reading and tells the driver which one is on.
        /// </summary>
        public virtual async Task ToggleBarcodeReadTypeAsync(bool publishInfoNotification = true)
        {
            BarcodeReadType = BarcodeReadType == BarcodeReadTypeEnum.Continuous ? BarcodeReadTypeEnum.Normal : BarcodeReadTypeEnum.Continuous;

            if (publishInfoNotification)
            {
                string text = TextSource.GetText(BarcodeReadType == BarcodeReadTypeEnum.Continuous ? "Common_ContinuousRead" : "Common_NormalRead");
                await NotificationManager.PublishInfoNotificationAsync(text, NotificationModeEnum.Toast);
            }

            await UpdateAvailableContextCommandsAsync();
        }

        protected virtual void OnBarcode()
        {
            BarcodeReader.ScanAsync(BarcodeReadType == BarcodeReadTypeEnum.Continuous, null, Constants.NOTIFICATIONCHANNEL_DEFAULT);
        }

        private async Task OnBarcodeTypeAsync()
        {
            if (CanChangeBarcodeReadType)
            {
                await ToggleBarcodeReadTypeAsync();
            }
        }

        /// <summary>
        /// A scan key of the device (or the scanner's trigger) went down (<paramref name="keyDown"/>
        /// true) or up: going down starts a read, as the barcode option does, on screens that take
        /// the scan keys; the read ends by itself, so going up starts nothing.
        /// </summary>
        public virtual void OnBarcodeKeyPressed(bool keyDown)
        {
            if (keyDown && AllowBarcodeReadKeys)
            {
                OnBarcode();
            }
        }

        /// <summary>
        /// Hands every code read to <see cref="ProcessBarcodeReaderResultAsync"/>; a failed read
        /// is shown to the driver.
        /// </summary>
        public virtual async Task OnBarcodeResultAsync(NotificationScannerReadResultMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            if (msg.HasError)
            {
                await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_InvalidBarcode"), NotificationModeEnum.Toast);
                return;
            }

            foreach (ScanResult result in msg.Results)
            {
                await ProcessBarcodeReaderResultAsync(result.Code, result.Symbology);
            }
        }

        public virtual Task OnScannerEnabledAsync(NotificationScannerEnableResultMessage msg) => Task.CompletedTask;

        protected virtual Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology) => Task.CompletedTask;

        protected string GetServiceNumberFromBarcode(string barcodeText) => ServiceBarcodeLogic.Instance.GetServiceNumber(barcodeText);

        #endregion

        #region Terminal, database and GPS notifications

        /// <summary>
        /// The messages each screen reached: every screen that subscribes gets the same message,
        /// and only the first reacts to it.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<object, object> _messagesReactedTo = new System.Runtime.CompilerServices.ConditionalWeakTable<object, object>();

        private static bool IsFirstToReact(object message) => _messagesReactedTo.TryAdd(message, null);

        /// <summary>
        /// The server refuses the terminal: the driver is told why, as the login tells it, while
        /// the sync that found it goes on.
        /// </summary>
        private async Task OnInvalidTerminalAsync(Business.Logic.Notifications.NotificationInvalidTerminalMessage message)
        {
            if (IsFirstToReact(message))
            {
                var text = await this.GetTerminalValidationMessageAsync(message.Value, await ParametersManagerFactory.LoadAndGetInstanceAsync());
                _ = this.PublishGenericBlockingNotificationAsync(text, NotificationSeverityEnum.Information);
            }
        }

        /// <summary>
        /// The app's database was deleted (and made again, empty): the session it held is gone, so
        /// the lists and sync states read from it are emptied as the database is, and the driver
        /// signs in again, which downloads the data. The write that found it (the sync's, or one
        /// holding the database) waits for this message's subscribers, and the log off stops the
        /// sync and writes: it runs apart.
        /// </summary>
        private Task OnDeletedDatabaseAsync(Libraries.Interfaces.Resources.Local.NotificationDeletedDatabaseErrorMessage message)
        {
            if (IsFirstToReact(message) && LoggedUser.UserLoggedIn)
            {
                _ = Task.Run(async () =>
                {
                    await Business.Logic.Sync.SyncReset.ResetAsync(Business.Entities.Sync.SyncTypeEnum.ReferenceData);
                    await LoggedUser.LogoffUserAsync(GeneralConfiguration, BarcodeReader, ServicesFacade.BluetoothManager);
                    await NavigateAsync<LoginViewModel, LoginParameters>(new LoginParameters(), NavigationStackModeEnum.ClearFirst);
                });
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The GPS was turned off: the driver is asked to turn it on (the location settings) or
        /// to go on without it.
        /// </summary>
        private async Task OnGpsDisabledAsync(Core.Messages.NotificationGpsDisabledMessage message)
        {
            if (IsFirstToReact(message))
            {
                await this.EnsureGpsIsEnabledAsync(GpsManager);
            }
        }

        #endregion

        #region Submit and cancel

        /// <summary>
        /// Runs the presentation's submit while listening, on its channel, to the result it
        /// publishes; the result goes to <see cref="OnSubmitResultAsync"/>.
        /// </summary>
        protected async Task TrySubmitAsync(string context, Func<Task> submit)
        {
            var token = NotificationManager.Subscribe<NotificationSubmitMessage>(OnSubmitResultAsync, context);
            try
            {
                await DoWorkAsync(submit, TextSource.GetText("Message_Busy_Processing"));
            }
            finally
            {
                NotificationManager.Unsubscribe(token);
            }
        }

        protected virtual Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage) => Task.CompletedTask;

        /// <summary>
        /// Photo or signature files of the execution are missing: the driver is told and the
        /// execution is left as it is.
        /// </summary>
        protected Task OnSubmiteErrorMissingFilesAsync(string message)
            => NotificationManager.PublishErrorNotificationAsync(message, NotificationModeEnum.Modal);

        /// <summary>
        /// Asks the screen to give up its execution; by default there is nothing to give up.
        /// </summary>
        public virtual Task<bool> CancelExecutionAsync(bool gotoMain) => Task.FromResult(true);

        /// <summary>
        /// Drops the execution in progress and, when asked, goes back to the main list.
        /// </summary>
        public async Task CancelCurrentExecutionAsync(bool gotoMain, string context = null)
        {
            await CurrentExecution.Instance.CancelExecutionAsync();

            if (gotoMain)
            {
                OnGoToMain();
            }
        }

        /// <summary>
        /// Closes the menu once the execution, if the screen holds one, has been given up.
        /// </summary>
        protected virtual async Task CloseMenuAfterEnsuringExecutionCancelationAsync()
        {
            if (!MustCancelExecution || await CancelExecutionAsync(false))
            {
                IsMenuOptionsVisible = false;
            }
        }

        /// <summary>
        /// Runs the action once the execution in progress, if the screen holds one, is given up;
        /// with <paramref name="askConfirmation"/> the driver confirms losing it first, and a
        /// refusal runs nothing.
        /// </summary>
        protected async Task EnsureExecutionIsCanceledAsync(Func<Task> action, bool askConfirmation = false)
        {
            if (MustCancelExecution)
            {
                if (askConfirmation)
                {
                    var answer = await NotificationManager.PublishGenericQuestionNotificationAsync(
                        TextSource.GetText("Message_Question_ConfirmLooseCaptureChanges"), NotificationTwoWayAnswersGroupEnum.YesNo, ExecutionQuestionsChannel);
                    if (answer == null || answer.Answer != NotificationTwoWayAnswersEnum.Yes)
                    {
                        return;
                    }
                }

                await CancelCurrentExecutionAsync(false, ViewModelContext);
            }

            await action();
        }

        protected virtual void OnGoToMain()
        {
            // The main screen loads its lists from its navigation parameters.
            NavigateAsync<MainViewModel, MainParameters>(new MainParameters { NavigationParameters = new Main.MainViewModelNavigationParameters { Mode = Mode } }, NavigationStackModeEnum.Root);
        }

        /// <summary>
        /// The execution changed under the driver and some of its services remain: the services
        /// detail opens again, above the main list, with the remaining services (keyed by number)
        /// picked as before.
        /// </summary>
        public void ForceServicesDetailsNavigation(Dictionary<string, string> remainingServicesIds, ServicePickTypeEnum pickType)
        {
            NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(new ServicesDetailParameters
            {
                Mode = Mode,
                JsonServicesId = JsonConverter.SerializeObject(remainingServicesIds),
                ServicePickType = pickType,
                LastSelectedServiceId = remainingServicesIds.Keys.FirstOrDefault(),
                BarcodeReadType = BarcodeReadType,
                IsOnline = false
            }, NavigationStackModeEnum.ClearFirst);
        }

        /// <summary>
        /// Shows the message to the driver once the screen listens to its messages.
        /// </summary>
        protected void AddInitialGenericInfoMessage(string message)
        {
            NotificationManager.DelayedPublishAsync(new JalvaNex.Plugins.Notification.Messages.OneWay.NotificationGenericMessage(this, message), Constants.NOTIFICATIONCHANNEL_DEFAULT, userInteraction: true);
        }

        /// <summary>
        /// True when the capture holds no picture: no stream or an empty one, and no file with
        /// content at the photo's path.
        /// </summary>
        public async Task<bool> CheckPhotoIsEmptyAsync(System.IO.MemoryStream photoStream, string photoPath)
        {
            if (photoStream != null && photoStream.Length > 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(photoPath) && await StorageManager.FileExistsAsync(photoPath))
            {
                return new System.IO.FileInfo(photoPath).Length == 0;
            }

            return true;
        }

        protected virtual void UpdateInterface()
        {
            RaiseAllPropertiesChanged();
        }

        #endregion

        #region Promoted action

        protected virtual Task<PromotedActionDefinition> CreatePromotedActionAsync() => Task.FromResult<PromotedActionDefinition>(null);

        public virtual Task OnPromotedActionAsync() => Task.CompletedTask;

        #endregion

        #region Parameters

        protected Task<T> GetParameterAsync<T>(ParametersEnum parameter, T defaultValue = default(T))
            => ParametersManagerFactory.GetParamAsync(parameter, defaultValue);

        protected Task<bool> ParameterExistsAsync(ParametersEnum parameter)
            => ParametersManagerFactory.ExistsAsync(parameter);

        protected Task<IConfigurationService> GetConfigServiceAsync()
            => ConfigurationServiceLoader.GetConfigurationServiceAsync();

        #endregion

        protected void Trace(string message)
        {
            PelviDorCoreLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Trace, () => message);
        }

        #region Analytics

        protected virtual Task<string> GetViewNameForAnalyticsAsync() => Task.FromResult(GetType().Name);

        protected virtual Task<string> GetHintForAnalyticsAsync() => Task.FromResult<string>(null);

        protected virtual Task<string> GetOptionIdForAnalyticsAsync(string selectedOption) => Task.FromResult(selectedOption);

        #endregion
    }
}
