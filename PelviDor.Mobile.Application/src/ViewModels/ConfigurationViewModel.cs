/*
 * Shows the app's settings as groups of editable models, writes the user's edits back to the
 * stored configuration, and then leaves the view. Prepare receives the mode, the target user and
 * whether the view was opened from login. SaveStateToBundle and ReloadFromBundle keep those three
 * values across a rebuild. Initialize builds the groups from the stored configurations, sets
 * whether the test-mode channel list is shown, and switches off the vehicle-profile entry when the
 * target user is not the logged-in user. The confirm option runs ApplyChangesAsync, which saves
 * every edited value together and then goes back or opens the main view. The frequent-menu and
 * Bluetooth sub-lists are picked out of the same groups and have their own confirm and cancel
 * actions.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Core.Services.ServicesFacade;
using JalvaNex.Libraries.Core.Services.Tasks;

using JalvaNex.Libraries.Utilities.Extensions;

using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Configuration;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;

using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// ViewModel for Configuration View.
    /// </summary>
    public class ConfigurationViewModel : PelviDorSimpleMenuViewModel, IMvxViewModel<ConfigurationParameters>
    {
        #region Attributes

        /// <summary>
        /// Backing field for LoggedUser; it stays null until that property is first read and then
        /// holds the resolved instance.
        /// </summary>
        protected ILoggedUser _loggedUser;

        /// <summary>
        /// True when opened from the login flow. It turns on the channel-change question in
        /// ApplyChangesAsync, and it makes both the confirm and back paths close this view instead
        /// of navigating to the main view model.
        /// </summary>
        private bool _calledFromLogin;

        /// <summary>
        /// Filled by Initialize and read by every method that walks the groups, so those methods
        /// need Initialize to have finished first.
        /// </summary>
        private ObservableCollection<GroupItem<ConfigurationModel>> _configurations;

        /// <summary>
        /// Sub-list models taken from Configurations by LoadFrequentMenuOptions and
        /// LoadBluetoothDevicesOptions. The confirm and cancel handlers dereference them, so they
        /// throw NullReferenceException if the matching Load method has not run.
        /// </summary>
        private ConfigurationListFrequentMenusModel _configurationFrequentMenus;
        private ConfigurationListBluetoothDevicesModel _configurationBluetoothDevices;

        /// <summary>
        /// Counter watched by ShowChannelsList; reaching exactly 5 reveals the test-mode channel
        /// list.
        /// </summary>
        private int _countClick;
        /// <summary>
        /// Set from the test-mode entry's Active flag in Initialize, and forced to true by
        /// ShowChannelsList.
        /// </summary>
        private bool _isChannelsListVisible;

        /// <summary>
        /// User whose settings are being edited, compared with the logged-in user's name in
        /// Initialize.
        /// </summary>
        private string _currentUser;

        /// <summary>
        /// Checks if devices can be added
        /// </summary>
        public bool CanSaveBluetoothDevice;

        /// <summary>
        /// Command objects are created once in the constructor and exposed through read-only
        /// properties, so bindings always see the same instances.
        /// </summary>
        private readonly ICommand _confirmFrequentMenusCommand;
        private readonly ICommand _cancelFrequentMenusCommand;
        private readonly ICommand _cancelBluetoothDevicesCommand;

        #endregion Attributes

        #region Properties

        /// <summary>
        /// Resolves ILoggedUser from the IoC container on first access and caches it in
        /// _loggedUser, so later reads do not resolve again.
        /// </summary>
        protected ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());

        /// <summary>
        /// Title text is picked by login state: the user-configuration label when someone is logged
        /// in, otherwise the general-configuration label.
        /// </summary>
        public string ConfigurationTypeTitle => $"{(LoggedUser.UserLoggedIn ? TextSource.GetText("Label_MenuItem_Common_UserConfiguration") : TextSource.GetText("Label_MenuItem_Common_GeneralConfiguration"))}";

        /// <summary>
        /// List of configurations.
        /// </summary>
        public ObservableCollection<GroupItem<ConfigurationModel>> Configurations
        {
            get => _configurations;
            set
            {
                // Reference comparison, so assigning the same collection instance raises no
                // PropertyChanged, while a new collection with equal contents does.
                if (_configurations == value)
                    return;

                _configurations = value;
                RaisePropertyChanged(() => Configurations);
            }
        }

        public ConfigurationListFrequentMenusModel ConfigurationFrequentMenus
        {
            get => _configurationFrequentMenus;
            set
            {
                // Same reference guard as Configurations; LoadFrequentMenuOptions triggers a
                // change notification only when it finds a different model.
                if (_configurationFrequentMenus == value)
                    return;

                _configurationFrequentMenus = value;
                RaisePropertyChanged(() => ConfigurationFrequentMenus);
            }
        }

        public ConfigurationListBluetoothDevicesModel ConfigurationBluetoothDevices
        {
            get => _configurationBluetoothDevices;
            set
            {
                if (_configurationBluetoothDevices == value)
                    return;

                _configurationBluetoothDevices = value;
                RaisePropertyChanged(() => ConfigurationBluetoothDevices);
            }
        }

        /// <summary>
        /// Bound counter; the DependsOn attribute on ShowChannelsList ties that method to changes
        /// of this property.
        /// </summary>
        public int CountClick
        {
            get => _countClick;
            set
            {
                if (_countClick == value) return;
                _countClick = value;
                RaisePropertyChanged(() => CountClick);
            }
        }

        public bool IsChannelsListVisible
        {
            get => _isChannelsListVisible;

            set
            {
                // Notifies only on an actual change, so setting it to true again in
                // ShowChannelsList raises nothing.
                if (_isChannelsListVisible != value)
                {
                    _isChannelsListVisible = value;
                    RaisePropertyChanged(() => IsChannelsListVisible);
                }
            }
        }

        /// <summary>
        /// Set only by Prepare or ReloadFromBundle; it is an empty string after a reload that had
        /// no saved user.
        /// </summary>
        protected string CurrentUser => _currentUser;

        public ICommand ConfirmFrequentMenusCommand => _confirmFrequentMenusCommand;

        public ICommand CancelFrequentMenusCommand => _cancelFrequentMenusCommand;

        public ICommand CancelBluetoothDevicesCommand => _cancelBluetoothDevicesCommand;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// ConfigurationViewModel constructor.
        /// </summary>
        /// <param name="servicesFacade">Presentation services facade.</param>
        public ConfigurationViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
            // Zero is already the field's default, so the equality guard means this raises no
            // notification.
            CountClick = 0;

            // The handlers work on ConfigurationFrequentMenus and ConfigurationBluetoothDevices,
            // which are filled only later by the Load methods.
            _confirmFrequentMenusCommand = new MvxCommand(OnConfirmFrequentMenus);
            _cancelFrequentMenusCommand = new MvxCommand(OnCancelFrequentMenus);

            _cancelBluetoothDevicesCommand = new MvxCommand(OnCancelBluetoothDevices);
        }

        #endregion Constructor

        #region IMvxViewModel implementation

        /// <summary>
        /// <see cref="IMvxViewModel.Prepare"/>
        /// </summary>
        public void Prepare(ConfigurationParameters parameter)
        {
            // Runs before Initialize in the MvvmCross lifecycle, so Initialize and
            // ApplyChangesAsync can rely on these three values.
            Mode = parameter.Mode;
            _currentUser = parameter.User;
            _calledFromLogin = parameter.CalledFromLogin;
        }

        #endregion IMvxViewModel implementation

        #region ViewModelState

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            // Values are stored as strings: the bool as "True" or "False" and Mode as its enum
            // name, which ReloadFromBundle reads back.
            bundle.Data.Add("CalledFromLogin", _calledFromLogin.ToString());
            bundle.Data.Add(nameof(CurrentUser), _currentUser);
            bundle.Data.Add(nameof(Mode), Mode.ToString());

            base.SaveStateToBundle(bundle);
        }

        /// <summary>
        /// <see cref="IMvxViewModel.ReloadFromBundle"/>
        /// </summary>
        protected override void ReloadFromBundle(IMvxBundle state)
        {
            // Missing keys fall back to false and an empty user. Enum.Parse needs the saved mode
            // name, because it throws on the empty default.
            _calledFromLogin = state.GetValue("CalledFromLogin", false);
            _currentUser = state.GetValue(nameof(CurrentUser), "");
            Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum), state.GetValue(nameof(Mode), ""));

            base.ReloadFromBundle(state);
        }

        #endregion ViewModelState

        #region Initialization

        /// <summary>
        /// IViewModelInitialize method implementation to initialize the ViewModel.
        /// It receives a two levels nested set of configuration values and configuration groups from the logic.
        /// We navigate this set setting the necessary ConfigurationModel objects upon the group names and the configuration types.
        /// </summary>
        public override async Task Initialize()
        {
            // Base initialization runs first, before the settings are loaded.
            await base.Initialize();

            // The stored configurations are fetched and turned into grouped models by
            // ConfigurationsFactory; the result becomes a new observable collection.
            var configurationGroups = await ConfigurationsFactory.CreateConfigurations(await GeneralConfiguration.GetConfigurationsAsync(), false);

            Configurations = new ObservableCollection<GroupItem<ConfigurationModel>>(configurationGroups);

            foreach (var configurationGroup in Configurations)
            {
                foreach (var configuration in configurationGroup.ChildrenAsObservable)
                {
                    // The test-mode entry's Active state sets the channel-list visibility; if
                    // several such entries existed, the last one read would win.
                    if (configuration.ParentConfiguration.ConfigurationType == ConfigurationTypeEnum.IsTestModeActivated)
                    {
                        IsChannelsListVisible = configuration.Active;
                    }

                    // When no user is logged in, User?.Username is null, so it differs from any
                    // non-null CurrentUser and the vehicle profile entry is switched off.
                    if (LoggedUser.User?.Username != CurrentUser && configuration.ParentConfiguration.ConfigurationType == ConfigurationTypeEnum.VehiclesConfigurationProfile)
                    {
                        configuration.Active = false;
                    }
                }
            }

            // Refreshes the Bluetooth device list once the groups are built.
            await GeneralConfiguration.RefreshBluetoothDevicesListAsync();
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            // Adds a confirm option to the base class's context commands, handled through
            // ProcessOptionCommand.
            var providedContextCommands = base.CreateProvidedContextCommands();

            providedContextCommands.Add(
                new Option(Constants.OPTIONBASE_CONFIRM, TextSource.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey), ProcessOptionCommand));

            return providedContextCommands;
        }

        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            // Only the confirm id is handled here; every other id goes to the base class.
            if (selectedOptionId == "MENUITEMID_CONFIRM")
            {
                // Runs the save under DoWorkAsync with a busy message, and always reports the
                // option as handled even when the save fails.
                await this.DoWorkAsync(ApplyChangesAsync, TextSource.GetText("Message_Busy_Processing"));
                return true;
            }
            return await base.ProcessOptionAsync(selectedOptionId);
        }

        private async Task ApplyChangesAsync()
        {
            try
            {
                // Becomes false only when the user declines the channel change; nothing is then
                // saved or navigated.
                var canAdvance = true;

                if (_calledFromLogin)
                {
                    // Only the first child of the first group is compared, so this relies on the
                    // channel setting always being listed first. The stored Value is compared with
                    // the Key of the option chosen in the list, and the question is only asked
                    // when they differ.
                    if (Configurations[0].ChildrenAsObservable[0].Value != ((ConfigurationListModel)Configurations[0].ChildrenAsObservable[0]).SelectedOption.Key)
                    {
                        // If the user answers No, the chosen option is reset to the stored value,
                        // which is used as both key and text. For example, with stored "2" and
                        // selected "5", a No answer sets the selection to ("2","2"), and the view
                        // stays open.
                        if (((NotificationQuestionAnswerResult)await NotificationManager.PublishGenericQuestionNotificationAsync(TextSource.GetText("Message_Question_ConfirmChangeChannel"), NotificationTwoWayAnswersGroupEnum.YesNo)).Answer == NotificationTwoWayAnswersEnum.No)
                        {
                            ((ConfigurationListModel)Configurations[0].ChildrenAsObservable[0]).SelectedOption = new KeyValuePair<string, string>(Configurations[0].ChildrenAsObservable[0].Value, Configurations[0].ChildrenAsObservable[0].Value);

                            canAdvance = false;
                        }
                    }
                }

                if (canAdvance)
                {
                    // Collects only the entries whose kind the switch handles; entries of any
                    // other kind hit the default branch and are not saved.
                    var baseConfigurations = new List<ConfigurationBase>();

                    foreach (var configurationGroup in Configurations)
                    {
                        foreach (var configuration in configurationGroup.ChildrenAsObservable)
                        {
                            switch (configuration.ConfigurationKind)
                            {
                                case ConfigurationKindEnum.ConfigurationSimpleList:
                                    // Each case copies the model's edited value into its
                                    // ParentConfiguration. An 'as' cast to the wrong type yields
                                    // null and throws, which the catch below logs.
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationListModel).SelectedOption.Key;

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericContinuousBarcodeDelay:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericContinuousBarcodeDelayModel).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationFrequentMenusList:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationListFrequentMenusModel).SelectionValue;

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationBluetoothDevicesList:
                                    // First() throws if no device is selected. The chosen device's
                                    // Description and Key become the name and MAC address of a
                                    // BluetoothDevice, which is then stored as JSON.
                                    var bluetothDevice = (configuration as ConfigurationListBluetoothDevicesModel).SelectedOptions.First();
                                    var deserializeBluetoothDevice = new BluetoothDevice
                                    {
                                        Name = bluetothDevice.Description,
                                        MacAddress = bluetothDevice.Key
                                    };

                                    configuration.ParentConfiguration.Value = Mvx.IoCProvider.Resolve<IMvxJsonConverter>().SerializeObject(deserializeBluetoothDevice);
                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;

                                case ConfigurationKindEnum.ConfigurationNumericDueInterval:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericDueIntervalModel).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericBarcodeTimeout:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericBarcodeTimeout).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericVehiclesTimeBetweenStops:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericVehiclesTimeBetweenStops).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericVehiclesStopTime:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericVehiclesStopTime).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericPlannedRouteTimeByParcel:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericPlannedRouteTimeByParcel).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericPlannedRouteTimeByBigParcel:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericPlannedRouteStartTime).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericPlannedRouteTimeByRouteStop:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericPlannedRouteTimeByRouteStop).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericRoutePlanningSpeedFactorSmallTruck:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericRoutePlanningSpeedFactorSmallTruck).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericRoutePlanningSpeedFactorCar:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericRoutePlanningSpeedFactorCar).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericRoutePlanningSpeedFactorScooter:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericRoutePlanningSpeedFactorScooter).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericRoutePlanningSpeedFactorFoot:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericRoutePlanningSpeedFactorFoot).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                case ConfigurationKindEnum.ConfigurationNumericRoutePlanningSpeedFactorBike:
                                    configuration.ParentConfiguration.Value = (configuration as ConfigurationNumericRoutePlanningSpeedFactorBike).GetValue();

                                    baseConfigurations.Add(configuration.ParentConfiguration);

                                    break;
                                default:

                                    break;
                            }
                        }
                    }

                    // Everything is saved in one call after the loop. An exception inside the loop
                    // means nothing is saved, though the ParentConfiguration values already set in
                    // memory keep their new values.
                    await GeneralConfiguration.SaveConfigurationsAsync(baseConfigurations);

                    // From login, the back command closes this view; otherwise the main view model
                    // is opened with the same Mode.
                    if (_calledFromLogin)
                    {
                        BackCommand.Execute(null);
                    }
                    else
                    {
                        await NavigateAsync<MainViewModel, MainParameters>(new MainParameters()
                        {
                            NavigationParameters = new MainViewModelNavigationParameters()
                            {
                                Mode = Mode
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported with a generic try-again error, and the user
                // stays on this view.
                await LoggingManager.Instance.ErrorAsync(ex);

                await this.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_UnexpectedTryAgain"));
            }
        }

        /// <summary>
        /// Acts only when the count is exactly 5 and the list is hidden, so a sixth click does
        /// nothing, and once the list is visible it never runs again.
        /// </summary>
        [DependsOn(nameof(CountClick), false)]
        private async Task ShowChannelsList()
        {
            if (CountClick == 5 && !IsChannelsListVisible)
            {
                IsChannelsListVisible = true;

                foreach (var configurationGroup in Configurations)
                {
                    foreach (var configuration in configurationGroup.ChildrenAsObservable)
                    {
                        if (configuration.ParentConfiguration.ConfigurationType == ConfigurationTypeEnum.IsTestModeActivated)
                        {
                            // Switches every test-mode entry on, to match the list that is now
                            // visible.
                            configuration.Active = true;
                        }
                    }
                }
                // Publishes a configuration-changed message carrying this view model, so listeners
                // can refresh the shown entries.
                await NotificationManager.PublishAsync(new NotificationConfigurationModelChangedMessage(this));
            }
        }

        public void CloseViewModel()
        {
            // Runs the same back command that ApplyChangesAsync uses after a save from login.
            BackCommand.Execute(null);
        }

        private void OnConfirmFrequentMenus()
        {
            // Requires LoadFrequentMenuOptions to have set ConfigurationFrequentMenus.
            ConfigurationFrequentMenus.SaveChanges();
        }

        private void OnCancelFrequentMenus()
        {
            ConfigurationFrequentMenus.UndoChanges();
        }

        public void LoadFrequentMenuOptions()
        {
            // Picks the first frequent-menus entry across all groups. First() throws
            // InvalidOperationException if there is none, and a wrong model type leaves null,
            // which fails on the next line.
            ConfigurationFrequentMenus = Configurations.SelectMany(a => a.ChildrenAsObservable).Where(b => b.ConfigurationKind == ConfigurationKindEnum.ConfigurationFrequentMenusList).First() as ConfigurationListFrequentMenusModel;

            // Gives the sub-list model a reference back to this view model.
            ConfigurationFrequentMenus.ParentViewModel = this;
        }

        public void LoadBluetoothDevicesOptions()
        {
            // Same lookup as LoadFrequentMenuOptions, for the first Bluetooth devices entry.
            ConfigurationBluetoothDevices = Configurations.SelectMany(a => a.ChildrenAsObservable).Where(b => b.ConfigurationKind == ConfigurationKindEnum.ConfigurationBluetoothDevicesList).First() as ConfigurationListBluetoothDevicesModel;

            ConfigurationBluetoothDevices.ParentViewModel = this;
        }

        public void ShowSelectedFrequentMenusError()
        {
            this.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_SelectedFrequentMenus"));
        }

        private void OnCancelBluetoothDevices()
        {
            // Requires LoadBluetoothDevicesOptions to have set ConfigurationBluetoothDevices.
            ConfigurationBluetoothDevices.UndoChangesAsync();
        }

        /// <summary>
        /// Runs under the busy indicator. The sub-list's own check decides whether the selection is
        /// kept, and CanSaveBluetoothDevice records the result so callers can read it after
        /// awaiting.
        /// </summary>
        public async Task ConfirmBluetoothDevicesAsync()
        {
            await this.DoWorkAsync(async () =>
            {
                if (await ConfigurationBluetoothDevices.VerifyIfCanSaveAsync())
                {
                    // On success, the flag is set before SaveChanges commits the selection; on
                    // failure, the selection is left unchanged and a connection error is shown.
                    CanSaveBluetoothDevice = true;
                    ConfigurationBluetoothDevices.SaveChanges();
                }
                else
                {
                    CanSaveBluetoothDevice = false;
                    await this.PublishErrorNotificationAsync(TextSource.GetText("Message_Error_ConnectBluetoothDevice"));
                }
            }, TextSource.GetText("Message_Busy_Processing"));
        }

        protected override Task<string> GetHintForAnalyticsAsync()
        {
            // An analytics hint is returned only for a logged-in user; otherwise an empty string.
            return Task.FromResult(LoggedUser.UserLoggedIn ? "UserConfigurationHint" : "");
        }

        /// <summary>
        /// From login, the view is closed and its context removed; otherwise the main view model is
        /// opened under the busy indicator, keeping the current Mode.
        /// </summary>
        protected override void OnBack()
        {
            if (_calledFromLogin)
            {
                CloseAndRemoveContext(this);
            }
            else
            {
                this.DoWorkAsync(async () =>
                {
                    await NavigateAsync<MainViewModel, MainParameters>(new MainParameters()
                    {
                        NavigationParameters = new MainViewModelNavigationParameters()
                        {
                            Mode = Mode
                        }
                    });
                });
            }
        }

        #endregion Commands

        #region Enums

        private static Dictionary<AssignedServicesOrderEnum, string> AssignedServicesOrderValues = AssignedServicesOrderEnum.None
                                                      .GetAttributeValueKeyDictionary()
                                                      .ToDictionary(kvp => (AssignedServicesOrderEnum)kvp.Value, kvp => kvp.Key);

        #endregion Helpers
    }
}
