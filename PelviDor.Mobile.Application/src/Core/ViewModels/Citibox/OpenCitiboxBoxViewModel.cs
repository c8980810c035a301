/*
 * Runs the screen where a courier deposits a parcel into an assigned box. Prepare copies the
 * navigation parameters into bindable properties and private fields, and writes the box number
 * (and, for affected volumes, the volume) onto the shared CurrentExecution singleton. Commands
 * then publish notifications to open the box or to list problems. A chosen problem either asks the
 * courier service for a new box through RetryParcelAsync, cancels the parcel through
 * CancelParcelAsync, or opens the generic anomaly screen. Once ConfirmedAction is set, the confirm
 * menu option becomes active, and FinishServiceAsync marks the volume deposited, finishes and
 * saves the execution, and navigates by the result. Nearly every step reads the first entry of
 * ServicesExecution, so that collection must not be empty while this screen is alive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Extensions;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Plugins.Courier.Common;
using PelviDor.Mobile.Plugins.Courier.Models;
using PelviDor.Mobile.Plugins.PhoneCall;
using PelviDor.Mobile.Presentation.Logic.Common;
using anomalies = PelviDor.Mobile.Application.Core.Models.Anomalies;
using notifications = PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Application.Core.ViewModels.Citibox
{
    /// <summary>
    /// MvvmCross passes the navigation parameter to Prepare, which must run before any command,
    /// because the commands rely on the private fields it fills.
    /// </summary>
    public class OpenCitiboxBoxViewModel : CourierBaseViewModel, IExecutionViewModel, IMvxViewModel<OpenCitiboxBoxParameters>
    {
        /// <summary>
        /// A fresh source is created on each retry request inside RetryParcelAsync, and its token
        /// is passed to the courier retry call.
        /// </summary>
        private CancellationToken          _cancellationToken;
        private CancellationTokenSource    _cancellationTokenSource;

        /// <summary>
        /// Set once in Prepare. It decides whether a volume label is shown and whether CloseCurrent
        /// goes back to the affected volumes screen or closes this one.
        /// </summary>
        private bool _isAffectedVolumesContext;
        /// <summary>
        /// Stays null unless Prepare sets it. UpdateCurrentVolumeStateToDeposited skips the deposit
        /// update when it is null or empty.
        /// </summary>
        private string _currentVolumeNumber;
        private string _subTitle;
        /// <summary>
        /// Like every bindable property below, the setter returns early on an equal value, so
        /// PropertyChanged is raised only on a real change.
        /// </summary>
        public string SubTitle
        {
            get => _subTitle;
            set
            {
                if (_subTitle == value)
                {
                    return;
                }

                _subTitle = value;
                RaisePropertyChanged(() => SubTitle);
            }
        }
        
        private string _volumeDescription;
        public string VolumeDescription
        {
            get => _volumeDescription;
            set
            {
                if (_volumeDescription == value)
                {
                    return;
                }

                _volumeDescription = value;
                RaisePropertyChanged(() => VolumeDescription);
            }
        }

        /// <summary>
        /// Set to true only in the affected volumes branch of Prepare.
        /// </summary>
        private bool _isVolumeDescriptionVisible;
        public bool IsVolumeDescriptionVisible
        {
            get => _isVolumeDescriptionVisible;
            set
            {
                if (_isVolumeDescriptionVisible == value)
                {
                    return;
                }

                _isVolumeDescriptionVisible = value;
                RaisePropertyChanged(() => IsVolumeDescriptionVisible);
            }
        }

        private string _boxDescription;
        public string BoxDescription
        {
            get => _boxDescription;
            set
            {
                if (_boxDescription == value)
                {
                    return;
                }

                _boxDescription = value;
                RaisePropertyChanged(() => BoxDescription);
            }
        }

        private string _boxDimensionsInfo;
        public string BoxDimensionsInfo
        {
            get => _boxDimensionsInfo;
            set
            {
                if (_boxDimensionsInfo == value)
                {
                    return;
                }

                _boxDimensionsInfo = value;
                RaisePropertyChanged(() => BoxDimensionsInfo);
            }
        }
        
        /// <summary>
        /// Copied from IsCompleteParcelDelivery. Prepare builds BoxDimensionsInfo only when this
        /// flag is true.
        /// </summary>
        private bool _isBoxDimensionsInfoVisible;
        public bool IsBoxDimensionsInfoVisible
        {
            get => _isBoxDimensionsInfoVisible;
            set
            {
                if (_isBoxDimensionsInfoVisible == value)
                {
                    return;
                }

                _isBoxDimensionsInfoVisible = value;
                RaisePropertyChanged(() => IsBoxDimensionsInfoVisible);
            }

        }

        /// <summary>
        /// Weight and the three sizes come unchanged from the parameters. BoxDimensionsInfo labels
        /// the weight with the grams text and the sizes as millimetres.
        /// </summary>
        private int _weight;
        public int Weight
        {
            get => _weight;
            set
            {
                if (_weight == value)
                {
                    return;
                }

                _weight = value;
                RaisePropertyChanged(() => Weight);
            }
        }

        private int _width;
        public int Width
        {
            get => _width;
            set
            {
                if (_width == value)
                {
                    return;
                }

                _width = value;
                RaisePropertyChanged(() => Width);
            }
        }

        private int _depth;
        public int Depth
        {
            get => _depth;
            set
            {
                if (_depth == value)
                {
                    return;
                }

                _depth = value;
                RaisePropertyChanged(() => Depth);
            }
        }

        private int _height;
        public int Height
        {
            get => _height;
            set
            {
                if (_height == value)
                {
                    return;
                }

                _height = value;
                RaisePropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// Bound from the view. Its change drives OnConfirmedAction, which re-evaluates whether the
        /// confirm menu option is active.
        /// </summary>
        private bool _confirmedAction;
        public bool ConfirmedAction
        {
            get => _confirmedAction;
            set
            {
                if (_confirmedAction == value)
                {
                    return;
                }

                _confirmedAction = value;
                RaisePropertyChanged(() => ConfirmedAction);
            }
        }

        private string _boxCode;
        public string BoxCode
        {
            get => _boxCode;
            set
            {
                if (_boxCode == value)
                {
                    return;
                }

                _boxCode = value;
                RaisePropertyChanged(() => BoxCode);
            }
        }
        
        /// <summary>
        /// Prepare writes the backing field directly, so no PropertyChanged is raised there.
        /// RetryParcelAsync assigns through the property. CancelParcelAsync parses this value with
        /// Convert.ToInt32, so it must hold digits.
        /// </summary>
        private string _boxNumber;
        public string BoxNumber
        {
            get => _boxNumber;
            set
            {
                
                if (_boxNumber == value)
                {
                    return;
                }

                _boxNumber = value;
                RaisePropertyChanged(() => BoxNumber);
            }
        }
        
        /// <summary>
        /// Holds either the delivery text or the picking text, chosen in Prepare from the service's
        /// parent type.
        /// </summary>
        private string _depositedPackageConfirm;
        public string DepositedPackageConfirm
        {
            get => _depositedPackageConfirm;
            set
            {
                if (_depositedPackageConfirm == value)
                {
                    return;
                }

                _depositedPackageConfirm = value;
                RaisePropertyChanged(() => DepositedPackageConfirm);
            }
        }

        /// <summary>
        /// OnProblemPackage replaces this whole collection instead of editing it, so the setter
        /// raises the change once per listing.
        /// </summary>
        private ObservableCollection<Anomaly> _anomalies = new ObservableCollection<Anomaly>();
        public ObservableCollection<Anomaly> Anomalies
        {
            get => _anomalies;
            set
            {
                if (_anomalies == value)
                {
                    return;
                }

                _anomalies = value;
                RaisePropertyChanged(() => Anomalies);
            }
        }

        /// <summary>
        /// The field is static, so the first access from any instance resolves the phone service
        /// from the IoC container, and every later instance reuses it.
        /// </summary>
        private static IPhoneCall _phoneCallManager;
        protected IPhoneCall PhoneCallManager => _phoneCallManager ?? (_phoneCallManager = Mvx.IoCProvider.Resolve<IPhoneCall>());

        private readonly ICommand _openBoxCommand;
        public ICommand OpenBoxCommand => _openBoxCommand;

        private readonly ICommand _packageDoesNotFitCommand;
        public ICommand PackageDoesNotFitCommand => _packageDoesNotFitCommand;

        private readonly ICommand _problemPackageCommand;
        public ICommand ProblemPackageCommand => _problemPackageCommand;

        private readonly ICommand _anomalyClickCommand;
        public ICommand AnomalyClickCommand => _anomalyClickCommand;

        /// <summary>
        /// Open and problem listing are synchronous MvxCommand wrappers. Package-does-not-fit and
        /// anomaly selection are awaited MvxAsyncCommand handlers.
        /// </summary>
        public OpenCitiboxBoxViewModel(IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            _openBoxCommand = new MvxCommand(OnOpenBox);
            _packageDoesNotFitCommand = new MvxAsyncCommand(OnPackageDoesNotFitAsync);
            _problemPackageCommand = new MvxCommand(OnProblemPackage);
            _anomalyClickCommand = new MvxAsyncCommand<Anomaly>(OnAnomalyClick);
        }

        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.Auto;

        /// <summary>
        /// Adds the confirm option to the base list. Its active state is set afterwards in
        /// UpdateAvailableContextCommands.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();
            options.Add(OPTION_CONFIRM);
            return options;
        }

        /// <summary>
        /// The confirm option is active only when the menu options are hidden and ConfirmedAction
        /// is true. For example, hidden menu with a confirmed action gives active, while a visible
        /// menu or an unconfirmed action gives inactive.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o => o.IsActive = !IsMenuOptionsVisible & ConfirmedAction);
        }

        /// <summary>
        /// The confirm option is handled here and reported as processed with true. Every other
        /// option goes to the base class.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            if (selectedOption == "MENUITEMID_CONFIRM")
            {
                await FinishServiceAsync();
                return true;
            }

            return await base.ProcessOptionAsync(selectedOption);
        }

        public void Prepare(OpenCitiboxBoxParameters parameter)
        {
            IsBoxDimensionsInfoVisible = parameter.IsCompleteParcelDelivery;
            SubTitle = parameter.ServiceResumeInformation;
            // The box text is the localized box label followed by a space and the box number.
            BoxDescription = $"{TextSource.GetText("Label_Item_Box")} {parameter.BoxNumber}";
            Weight = parameter.Weight;
            Width = parameter.Width;
            Height = parameter.Height;
            Depth = parameter.Depth;
            BoxCode = parameter.BoxCode;
            // The box number is written to the shared execution as well, so state outside this
            // view model sees the assigned box.
            CurrentExecution.Instance.CitiboxBoxNumber = parameter.BoxNumber;

            // These values are kept privately to be passed back to the courier operation records
            // and to the screens navigated to later.
            _phoneNumber = parameter.PhoneNumber;
            _labelCode = parameter.LabelCode;
            _notes = parameter.Notes;
            _trackingNumber = parameter.TrackingNumber;
            _boxNumber = parameter.BoxNumber;
            _pickType = parameter.PickType;

            _isAffectedVolumesContext = parameter.IsAffectedVolumesContext;
            if (_isAffectedVolumesContext)
            {
                _currentVolumeNumber = parameter.VolumeNumber;
                // The volume number is parsed and padded to three digits, so "7" becomes "007" and
                // "123" stays "123". Non-numeric text throws a FormatException from
                // Convert.ToInt32.
                CurrentExecution.Instance.CitiboxDepositedVolume = $"{Convert.ToInt32(parameter.VolumeNumber):000}";
                VolumeDescription = $"{TextSource.GetText("Label_Item_Volume")} {Convert.ToInt32(parameter.VolumeNumber):000}";
                IsVolumeDescriptionVisible = true;
            }
            else
            {
                // Outside the affected volumes context, a volume number is taken only for an
                // OtherPickup service whose number passes ExisteAny22DigitsBarcodeForService. It
                // is then the first volume's number. Otherwise _currentVolumeNumber stays null.
                var execution = CurrentExecution.Instance.Execution.ServicesExecution.First().Value;
                if (execution.PickType == ServicePickTypeEnum.OtherPickup && CurrentExecution.Instance.ExisteAny22DigitsBarcodeForService(CurrentExecution.Instance.Execution.ServicesExecution.First().Value.ServiceNumber))
                {
                    _currentVolumeNumber = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.Volumes.First().Number.ToString();
                }
            }

            DepositedPackageConfirm = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.Parent.IsDeliveryType()
                ? TextSource.GetText("Label_item_DepositedPackageConfirmDelivery")
                : TextSource.GetText("Label_item_DepositedPackageConfirmPicking");

            // The order in the text is height, then width, then depth. For example, weight 500 and
            // sizes 100, 200 and 300 give "<grams label> 500 / <size label> 100mm x 200mm x
            // 300mm".
            if (IsBoxDimensionsInfoVisible)
            {
                BoxDimensionsInfo = $"{TextSource.GetText("Label_item_Grams")} {Weight} / {TextSource.GetText("Label_item_BoxSize")} {Height}mm x {Width}mm x {Depth}mm";
            }
        }

        private void OnOpenBox()
        {
            // The publish task is discarded, so the command returns at once and any exception from
            // the notification is not observed here.
            _ = NotificationManager.PublishAsync(new NotificationCitiboxOpenBoxMessage(this));
        }

        /// <summary>
        /// Same request as the first Citibox anomaly in OnAnomalyClick: a WrongContent retry with
        /// the box size reason, so the service assigns another box.
        /// </summary>
        public async Task OnPackageDoesNotFitAsync()
        {
            await RetryParcelAsync(RetryReasonEnum.WrongContent, Constants.CITIBOX_SERVICE_REASON_BOX_SIZE, Constants.CITIBOX_SERVICE_ACTION_PACKAGE_DOES_NOT_FIT);
        }

        /// <summary>
        /// Both door entry points send UnlockFailed with the wrong code reason. They differ only in
        /// the action passed on, which also chooses the busy text and the confirmation text.
        /// </summary>
        public async Task OnDoorClosedProblemAsync()
        {
            await RetryParcelAsync(RetryReasonEnum.UnlockFailed, Constants.CITIBOX_SERVICE_REASON_WRONG_CODE, Constants.CITIBOX_SERVICE_ACTION_DOOR_DIDNT_OPEN);
        }

        public async Task OnDoorOpenAndCloseProblemAsync()
        {
            await RetryParcelAsync(RetryReasonEnum.UnlockFailed, Constants.CITIBOX_SERVICE_REASON_WRONG_CODE, Constants.CITIBOX_SERVICE_ACTION_DOOR_OPEN_AND_CLOSE);
        }

        public Task OtherProblemAsync()
        {
            return CancelParcelAsync();
        }

        /// <summary>
        /// Sends the cancel call inside DoWorkAsync with a loading message. The execution entry is
        /// captured first, so both result branches use the same service.
        /// </summary>
        private async Task CancelParcelAsync()
        {
            CourierServiceResponse cancelResponse = null;
            var execution = CurrentExecution.Instance.Execution.ServicesExecution.First().Value;
            await DoWorkAsync(async () =>
            {
                var courierService = CourierService;
                var configuration = await GetCourierConfigurationAsync();
                cancelResponse = await courierService.CancelParcelAsync(configuration, _trackingNumber);
            }, TextSource.GetText("Message_Busy_Loading"));

            if (cancelResponse.Status == ResponseStatusEnum.Success)
            {
                // On success the cancellation is recorded as a mobile operation with the
                // other-incident action and the cancel endpoint, and the volume is finished. The
                // technical support notification is then published.
                await CreateAndSendServiceCitiboxMobileOperationAsync(execution, _trackingNumber, _labelCode, _phoneNumber, Convert.ToInt32(BoxNumber), _notes, _pickType, true, 
                    string.Empty, action: Constants.CITIBOX_SERVICE_ACTION_OTHER_INCIDENT, endpoint: Constants.CITIBOX_SERVICE_ENDPOINT_CANCEL, finishVolume: true);
                await NotificationManager.PublishAsync(new NotificationCitiboxTechnicalSupport(this));
            }
            else
            {
                // Any status other than Success goes to the shared courier error handler with no
                // extra text.
                await ProcessCourierServiceErrorAsync(execution, cancelResponse, string.Empty);
            }
        }

        /// <summary>
        /// The busy message key is picked first from the action. The finally block clears it even
        /// if the request throws. A response status that is neither Success nor Error changes
        /// nothing beyond clearing the busy message.
        /// </summary>
        private async Task RetryParcelAsync(RetryReasonEnum retryReason, string retryDescription, string action = "")
        {
            try
            {
                if (action == Constants.CITIBOX_SERVICE_ACTION_DOOR_OPEN_AND_CLOSE || action == Constants.CITIBOX_SERVICE_ACTION_DOOR_DIDNT_OPEN)
                {
                    DepositParcelBusyMessage = "DepositParcelCLosedDoorProblem";
                }
                else
                {
                    DepositParcelBusyMessage = "DepositParcel";
                }

                // The whole request and its handling run through Task.Run, so the property setters
                // and notifications inside execute on a thread-pool thread.
                await Task.Run(async () =>
                {
                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;
                    var retryInfo = new RetryInfo(_trackingNumber, retryReason);
                    var service = CourierService;
                    var configuration = await GetCourierConfigurationAsync();
                    var response = await service.RetryParcelAsync(configuration, retryInfo, _cancellationToken);
                    var retryParcelResponse = response;
                    var execution = CurrentExecution.Instance.Execution.ServicesExecution.First().Value;
                    if (retryParcelResponse.Status == ResponseStatusEnum.Success)
                    {
                        // The busy message is cleared before the confirmation is shown, so the
                        // busy indicator does not stay over the confirmation.
                        DepositParcelBusyMessage = String.Empty;

                        // The new opening code and box number replace the old ones. Because
                        // BoxNumber goes through the property, _boxNumber now holds the new box
                        // for later calls.
                        BoxCode = retryParcelResponse.Object.OpeningCode;

                        BoxNumber = retryParcelResponse.Object.BoxNumber;

                        BoxDescription = $"{TextSource.GetText("Label_Item_Box")} {BoxNumber}";
                        
                        CurrentExecution.Instance.CitiboxBoxNumber = BoxNumber;

                        var message = TextSource.GetText("Label_item_NewMailBoxConfirmation");

                        // Door problems get the new lock code wording. The not-fit case keeps the
                        // new box confirmation wording.
                        if (action == Constants.CITIBOX_SERVICE_ACTION_DOOR_OPEN_AND_CLOSE || action == Constants.CITIBOX_SERVICE_ACTION_DOOR_DIDNT_OPEN)
                        {
                            message = TextSource.GetText("Label_MessageCitibox_NewLockCode");
                        }
                        
                        await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, message, NotificationModeEnum.Confirmation, NotificationSeverityEnum.Informative), "DEFAULT", true);

                        var volume = execution.VolumeManagement;

                        // Records a successful retry, using the box number parsed from the
                        // response together with the retry description and action.
                        await CreateAndSendServiceCitiboxMobileOperationAsync(execution, _trackingNumber, _labelCode, _phoneNumber, Convert.ToInt32(retryParcelResponse.Object.BoxNumber), _notes, _pickType, true, 
                            string.Empty, true, retryDescription, action);
                    }
                    else if (retryParcelResponse.Status == ResponseStatusEnum.Error)
                    {
                        DepositParcelBusyMessage = String.Empty;

                        // A failed retry is recorded with the error message and the current box
                        // number, which is still the one before this request.
                        await CreateAndSendServiceCitiboxMobileOperationAsync(execution, _trackingNumber, _labelCode, _phoneNumber, Convert.ToInt32(_boxNumber), _notes, _pickType, false, 
                            retryParcelResponse.Error.Message, true, retryDescription, action);

                        // A "box_not_available" error also shows the cannot-continue text and then
                        // closes this screen. Any other error code leaves the courier on the
                        // screen.
                        if (retryParcelResponse.Error.Code == "box_not_available")
                        {
                            await ProcessCourierServiceErrorAsync(execution, retryParcelResponse, TextSource.GetText("Label_MessageCitibox_CannotContinueProcess"));
                            CloseAndRemoveContext(this);
                        }
                        else
                        {
                            await ProcessCourierServiceErrorAsync(execution, retryParcelResponse, String.Empty);
                        }
                    }
                });
            }
            finally
            {
                DepositParcelBusyMessage = String.Empty;
            }
        }
        
        /// <summary>
        /// A synchronous command runs this async void method, so exceptions here are not returned
        /// to the command. It loads the profile parameters and the state list, then builds the
        /// problem list.
        /// </summary>
        private async void OnProblemPackage()
        {
            var profileParameters = await (await ProfileParametersFactory.LoadAndGetInstanceAsync()).GetParametersAsync();
            // Keeps only the profile parameters of the CitiboxAnomaliesUser kind. Each one is
            // later matched to a state by its value.
            var userParameters = profileParameters.Where(p => p.IsParamEqual(ProfileParameterEnum.CitiboxAnomaliesUser));
            var states = await Mvx.IoCProvider.Resolve<IStatesList>().GetStatesAsync();
            var anomalies = new List<Anomaly>();
            // The four fixed entries have a null State, which OnAnomalyClick uses to tell them
            // apart from state-based anomalies.
            anomalies.Add(new Anomaly
            {
                Description = TextSource.GetText("Label_item_CitiboxFitProblem"),
                Order = 1,
                State = null
            });
            anomalies.Add(new Anomaly
            {
                Description = TextSource.GetText("Label_item_CitiboxCLosedDoorProblem"),
                Order = 2,
                State = null
            });
            anomalies.Add(new Anomaly
            {
                Description = TextSource.GetText("Label_item_CitiboxDoorOpenAndCloseDoorProblem"),
                Order = 3,
                State = null
            });
            anomalies.Add(new Anomaly
            {
                Description = TextSource.GetText("Label_item_CitiboxAnotherIncidentProblem"),
                Order = 3,
                State = null
            });
            foreach (var item in userParameters)
            {
                // The first state whose G3Code equals the parameter value is used. Values with no
                // matching state are skipped, and a value listed twice adds two entries.
                var state = states.FirstOrDefault(s => s.G3Code == item.Value);
                if (state != null)
                {
                    anomalies.Add(new Anomaly
                    {
                        Description = state.Name,
                        Order = state.Order,
                        State = state
                    });
                }
            }
            // The list is sorted by Description with the default string comparer, so the Order
            // values do not decide the display order here.
            Anomalies = new ObservableCollection<Anomaly>(anomalies.OrderBy(a => a.Description));

            if (Anomalies.Count() > 0)
            {
                await NotificationManager.PublishAsync(new NotificationCitiboxProblemPackage(this));
            }
        }
        
        /// <summary>
        /// Attached to ConfirmedAction through DependsOn. It refreshes the context commands, so the
        /// confirm option follows the new value.
        /// </summary>
        [DependsOn(nameof(ConfirmedAction), false)]
        public void OnConfirmedAction()
        {
            UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Order matters here. The current volume is marked deposited before anything else, so both
        /// the remaining-volume check and FinishExecutionAsync see it as deposited.
        /// </summary>
        public async Task FinishServiceAsync()
        {
            var currentExecution = CurrentExecution.Instance;

            UpdateCurrentVolumeStateToDeposited();

            // This is checked before the execution is finished. It decides whether to go back to
            // the volume flow or on to the confirmation or main screen.
            var volumesToDepositExist = currentExecution.Execution.ServicesExecution.VolumesToDepositExist();
            var finishResult = await currentExecution.FinishExecutionAsync();
            // The execution is saved whatever the finish result, including the error case.
            await currentExecution.SerializeAsync();

            // Error is checked first, so it wins when the result carries several flags.
            // FinishingOperation leads to no navigation.
            if (finishResult.Has(FinishExecutionResultEnum.Error))
            {
                var message = finishResult.GetText();
                await OnSubmiteErrorMissingFilesAsync(message);
            }
            else if (finishResult.Has(FinishExecutionResultEnum.RequestConfirmation))
            {
                if (volumesToDepositExist)
                {
                    // With volumes still to deposit, CloseCurrent passes the finish result back to
                    // the affected volumes screen, or closes this screen outside that context.
                    await CloseCurrent(finishResult);
                }
                else
                {
                    await NavigateAsync<ServicesConfirmationViewModel, ServicesConfirmationParameters>(new ServicesConfirmationParameters()
                    {
                        Mode = Mode
                    });
                }
            }
            else if (finishResult.Has(FinishExecutionResultEnum.Finished))
            {
                if (volumesToDepositExist)
                {
                    await CloseCurrent(finishResult);
                }
                else
                {
                    await NavigateAsync<MainViewModel, MainParameters>(new MainParameters
                    {
                        NavigationParameters = new MainViewModelNavigationParameters
                        {
                            Mode = Mode,
                            MessageToShow = TextSource.GetText("Message_Success_OperationCompleted")
                        }
                    });
                }
            }
            else if (finishResult.Has(FinishExecutionResultEnum.FinishingOperation))
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Reads the support phone number parameter, starts the call without awaiting it, and
        /// closes this screen at once.
        /// </summary>
        public async void CallTechnicalSupport()
        {
            var citiboxTechnicalSupportPhoneNumber = await GetParameterAsync<string>(ParametersEnum.CitiboxAssistancePhoneNumber);
            PhoneCallManager.MakePhoneCallAsync(citiboxTechnicalSupportPhoneNumber);
            CloseAndRemoveContext(this);
        }

        public void OnCancelTechnicallSupport()
        {
            CloseAndRemoveContext(this);
        }

        public async Task NavigateToMainAsync()
        {
            // Goes to the main screen with SingleTop stack mode, inside DoWorkAsync, keeping the
            // current mode.
            await DoWorkAsync(async () =>
            {
                await NavigateAsync<MainViewModel, MainParameters>(new MainParameters
                {
                    NavigationParameters = new MainViewModelNavigationParameters
                    {
                        Mode = Mode
                    }
                }, NavigationStackModeEnum.SingleTop);
            });
        }

#pragma warning disable CS4014

        /// <summary>
        /// Asks whether to drop the changes. Only a question result answered Yes cancels the parcel
        /// and then closes the screen. Any other answer leaves the screen open.
        /// </summary>
        protected override async void OnBack()
        {
            var resultAnswer = await NotificationManager.PublishAsync<Presentation.Logic.Common.Notifications.NotificationResultWithParameters>(new notifications.NotificationCancelConfirmationMessage(this, TextSource.GetText("Message_Question_ConfirmLooseChanges")));

            if (resultAnswer is NotificationQuestionAnswerResult result && result.Answer == NotificationTwoWayAnswersEnum.Yes)
            {
                await CancelParcelAsync();
                CloseAndRemoveContext(this);
            }

            return;
        }
#pragma warning restore CS4014

        /// <summary>
        /// In the affected volumes context, it goes back to that screen with the service number as
        /// tracking number, the stored fields, and the last finish result. Otherwise it only closes
        /// this screen.
        /// </summary>
        public async Task CloseCurrent(FinishExecutionResultEnum? _lastFinishExecutionResult = default)
        {
            if (_isAffectedVolumesContext)
            {
                await NavigateAsync<AffectedVolumesViewModel, AffectedVolumesParameters>(new AffectedVolumesParameters()
                {
                    TrackingNumber = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.ServiceNumber,
                    LabelCode = _labelCode,
                    PhoneNumber = _phoneNumber,
                    Notes = _notes,
                    PickType = _pickType,
                    SubTitle = _subTitle,
                    LastFinishExecutionResultEnum = _lastFinishExecutionResult
                });
            }
            else
            {
                CloseAndRemoveContext(this);
            }
        }

        private void UpdateCurrentVolumeStateToDeposited()
        {
            if (!string.IsNullOrEmpty(_currentVolumeNumber))
            {
                // The stored number is parsed to an int to find the volume, so it must hold
                // digits.
                CurrentExecution.Instance.Execution.ServicesExecution.First().Value.SetVolumeDepositState(Convert.ToInt32(_currentVolumeNumber), VolumeDepositStateEnum.Deposited);
            }
        }

        /// <summary>
        /// The problem list notification is dismissed first. Fixed entries with a null State are
        /// matched against their localized labels, and a description that matches none of the four
        /// does nothing.
        /// </summary>
        public async Task OnAnomalyClick(Anomaly anomaly)
        {
            var serviceNumber = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.ServiceNumber;

            await NotificationManager.PublishAsync(new NotificationCancelCitiboxProblemPackageMessage(this));

            if (anomaly.State == null) // Anomalías Citibox
            {
                if (anomaly.Description == TextSource.GetText("Label_item_CitiboxFitProblem")) // No cabe
                {
                    await RetryParcelAsync(RetryReasonEnum.WrongContent, Constants.CITIBOX_SERVICE_REASON_BOX_SIZE, Constants.CITIBOX_SERVICE_ACTION_PACKAGE_DOES_NOT_FIT);
                }
                else if (anomaly.Description == TextSource.GetText("Label_item_CitiboxCLosedDoorProblem")) // Compartimento cerrado, la puerta no se ha abierto
                {
                    await RetryParcelAsync(RetryReasonEnum.UnlockFailed, Constants.CITIBOX_SERVICE_REASON_WRONG_CODE, Constants.CITIBOX_SERVICE_ACTION_DOOR_DIDNT_OPEN);
                }
                else if (anomaly.Description == TextSource.GetText("Label_item_CitiboxDoorOpenAndCloseDoorProblem")) // La puerta se ha abierto y ha vuelto a cerrarse
                {
                    await RetryParcelAsync(RetryReasonEnum.UnlockFailed, Constants.CITIBOX_SERVICE_REASON_WRONG_CODE, Constants.CITIBOX_SERVICE_ACTION_DOOR_OPEN_AND_CLOSE);
                }
                else if (anomaly.Description == TextSource.GetText("Label_item_CitiboxAnotherIncidentProblem")) // Otra incidencia
                {
                    await CancelParcelAsync();
                }
            }
            else
            {
                // State-based anomalies open the generic anomaly screen. VolumeId comes from
                // Convert.ToInt32 on _currentVolumeNumber, which gives 0 when that field is null.
                await NavigateAsync<AnomalyViewModel, AnomalyParameters>(new AnomalyParameters
                {
                    ServicesNumbers = serviceNumber,
                    ServiceNumber = serviceNumber,
                    CountVolumes = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.VolumesProcessed,
                    Anomaly = anomaly,
                    AnomalyNavigationOrigin = AnomalyOrigin.CourierService,
                    IsDelivery = CurrentExecution.Instance.Execution.IsDeliveryType(),
                    CourierSubTitle = _subTitle,
                    PickType = _pickType,
                    Notes = _notes,
                    LabelCode = _labelCode,
                    PhoneNumber = _phoneNumber,
                    VolumeId = Convert.ToInt32(_currentVolumeNumber)
                });
            }
        }
    }
}
