/*
 * Runs a self-assignment screen that shows one page per assignment type and forwards user actions
 * to a shared assignment presentation. Prepare, or ReloadFromBundle after a state restore, sets
 * the mode, the initial type and the initial barcodes. Initialize then sets up the presentation
 * with these values, builds a page view model for each type, and selects the page whose type
 * matches the initial one. Barcode reads, menu options, page swipes, back presses and submit
 * results each go through the presentation, and each change ends by refreshing the context menu.
 * The barcode-completed subscription token is shared by barcode handling, its one-shot callback
 * and disposal.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.Analytics;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Application.ViewModels.SelfAssign;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Nito.AsyncEx;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;

namespace PelviDor.Mobile.Application.ViewModels
{
    public class SelfAssignViewModel : PelviDorViewModel, IExecutionViewModel,
        IMvxViewModel<SelfAssignParameters>
    {

        #region Private properties

        /// <summary>
        /// Backing field for StatesList, filled from the IoC container on the first read and reused
        /// after that.
        /// </summary>
        private IStatesList _statesList;

        /// <summary>
        /// Set only while a continuous-mode barcode waits for its franchise question to finish. It
        /// is cleared by OnProcessBarcodeCompletedAsync or on disposal, so the subscription does
        /// not outlive one read.
        /// </summary>
        private SubscriptionToken _processBarcodeCompletedNotificationToken;

        /// <summary>
        /// Unlike StatesList, this is resolved from the container on every access and never cached.
        /// </summary>
        protected IBarcodeReadFeedback BarcodeReadFeedback => MvvmCross.Mvx.IoCProvider
            .Resolve<IBarcodeReadFeedback>();

        /// <summary>
        /// Lazy lookup: the first read resolves the service and stores it in _statesList, and later
        /// reads return the stored instance.
        /// </summary>
        private IStatesList StatesList => _statesList
                        ?? (_statesList = MvvmCross.Mvx.IoCProvider.Resolve<IStatesList>());

        #endregion

        #region Overrides

        /// <summary>
        /// Turned off here because the CurrentPageIndex setter reports screen entry with the
        /// current page's type as the hint.
        /// </summary>
        protected override bool AutoLogScreenEntered => false;

        protected override PresentationBase Presentation => PresentationContainer.Assignment;

        /// <summary>
        /// The `as` cast yields null if the container's Assignment presentation is not a
        /// ServiceAssignmentPresentation. Almost every member below dereferences this without a
        /// check.
        /// </summary>
        protected ServiceAssignmentPresentation TypedPresentation
        {
            get
            {
                return (Presentation as ServiceAssignmentPresentation);
            }
        }

        #endregion

        private ObservableCollection<SelfAssignTypeViewModel> _selfAssignTypes
            = new ObservableCollection<SelfAssignTypeViewModel>();

        /// <summary>
        /// Replaced as a whole in Initialize and trimmed by BlockSwipe. Change notification is
        /// raised only when a different collection instance is assigned.
        /// </summary>
        public ObservableCollection<SelfAssignTypeViewModel> AssignmentTypes
        {
            get
            {
                return _selfAssignTypes;
            }

            set
            {
                if (_selfAssignTypes != value)
                {
                    _selfAssignTypes = value;

                    this.RaisePropertyChanged(() => AssignmentTypes);
                }
            }
        }

        #region TabIndex

        private int _currentPageIndex;
        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            // The analytics call runs on every set, including a set to the current value, and runs
            // in the background on the thread pool.
            set
            {
                if (_currentPageIndex != value)
                {
                    _currentPageIndex = value;
                    this.RaisePropertyChanged(() => CurrentPageIndex);
                }

                // no awaiting
                Task.Run(async () => AnalyticsManager.ScreenEnteredAsync(this, await GetHintForAnalyticsAsync()));
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Created once in the constructor; it receives the index of the page the view reports as
        /// selected.
        /// </summary>
        private ICommand _pageSelectedCommand;

        public ICommand PageSelectedCommand => _pageSelectedCommand;

        #endregion

        private SelfAssignTypeViewModel _currentPage;
        /// <summary>
        /// Assigning this raises no property change. It is the page that barcode reads, deletes,
        /// advance, back and anomaly navigation act on.
        /// </summary>
        public SelfAssignTypeViewModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    _currentPage = value;
                }
            }
        }

        /// <summary>
        /// The null-conditional chain compares null &gt; 0 when there is no page or no selection
        /// list, which is false, so the delete option stays inactive.
        /// </summary>
        public bool CanDeleteAssignments
        {
            get
            {
                return CurrentPage?.SelectedAssignments?.Count > 0;
            }
        }

        #region Parameters

        /// <summary>
        /// Matched against each page's type in Initialize to pick the starting page, and also
        /// passed to the presentation.
        /// </summary>
        public ServiceAssignmentTypeEnum InitAssignmentType { get; private set; }

        public string InitBarcodes { get; private set; }

        #endregion

        #region Special navigation

        /// <summary>
        /// Read by the Advance option. When the current type has assignment operations but cannot
        /// add a reason, Advance opens the anomaly screen instead of submitting.
        /// </summary>
        public bool MustNavigateToAnomalyVm
        {
            get { return TypedPresentation.CurrentAssignmentType.AssignmentOperations.Any() 
                    && !TypedPresentation.CurrentAssignmentType.CanAddReason; }
        }

        #endregion

        #region Constructors

        public SelfAssignViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
        {
             // The lambda wraps OnPageSelected, which is async void, so the command does not wait
             // for the type change to finish.
             _pageSelectedCommand = new MvxCommand<int>((i) => OnPageSelected(i));
        }

        #endregion

        /// <summary>
        /// Runs before Initialize and only copies the navigation parameters. The presentation is
        /// not touched until Initialize.
        /// </summary>
        public void Prepare(SelfAssignParameters parameter)
        {
            Mode = parameter.Mode;

            InitAssignmentType = parameter.AssignmentType;

            InitBarcodes = parameter.Barcodes;
        }

        #region Init and state

        /// <summary>
        /// Enums are stored by name with ToString so that ReloadFromBundle can turn them back with
        /// Enum.Parse.
        /// </summary>
        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            bundle.Data.Add(nameof(Mode), Mode.ToString());
            bundle.Data.Add(nameof(InitBarcodes), InitBarcodes);
            bundle.Data.Add(nameof(InitAssignmentType), InitAssignmentType.ToString());

            base.SaveStateToBundle(bundle);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            // Both enum keys must be present. A missing key falls back to an empty string, and
            // Enum.Parse throws on an empty string.
            Mode = (InitializeModeEnum)Enum.Parse(typeof(InitializeModeEnum),state.GetValue(nameof(Mode), ""));

            InitAssignmentType = (ServiceAssignmentTypeEnum)Enum.Parse(typeof(ServiceAssignmentTypeEnum)
                ,state.GetValue(nameof(InitAssignmentType), ""));

            // A missing barcode entry becomes an empty string rather than null.
            InitBarcodes = state.GetValue(nameof(InitBarcodes), "");
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The presentation must be initialized first, because the loop below reads its
            // AssignmentTypes.
            await TypedPresentation.InitializeAsync(InitAssignmentType, ViewModelContext,
                    BarcodeReadType, InitBarcodes);

            // Stays 0 when no type matches InitAssignmentType. For example, with types [A, B, C]
            // and an initial type of B, the loop sets the index to 1.
            var currentPageIndex = 0;

            // Set all assignmentTypes
            var selfAssignTypes = new ObservableCollection<SelfAssignTypeViewModel>();
            foreach (var assignmentType in TypedPresentation.AssignmentTypes.Values)
            {
                // Pages are created one after another in the presentation's order, so page
                // positions line up with the swipe indices later passed to OnPageSelected.
                var viewModel = await SelfAssignTypeViewModel.GetNewInstanceAsync(this, assignmentType);

                selfAssignTypes.Add(viewModel);

                if (assignmentType.AssignmentType == InitAssignmentType)
                {
                    currentPageIndex = selfAssignTypes.IndexOf(viewModel);
                }
            }

            // Both values are bound to the view, so they are set on the main thread. The
            // collection is assigned before the index so the index refers to pages that already
            // exist.
            InvokeOnMainThread(() =>
            {
                // Update assignment types
                AssignmentTypes = selfAssignTypes;

                // Update indexes and current page
                CurrentPageIndex = currentPageIndex;

                // Not awaited. The menu refresh runs after the pages and index are set but may
                // finish after this lambda returns.
                UpdateAvailableContextCommandsAsync();
            }
            );

        }

        protected override async Task OnViewShownAsync()
        {
            // The subscription is made each time the view is shown. Configuration changes of the
            // barcode read type then reach OnConfigurationBarcodeTypeChanged.
            SubscribeEvent<NotificationConfigurationBarcodeTypeChangedMessage>(OnConfigurationBarcodeTypeChanged);

            await base.OnViewShownAsync();
        }

        private async Task OnConfigurationBarcodeTypeChanged(NotificationConfigurationBarcodeTypeChangedMessage msg)
        {
            // The continuous flag maps directly to the read type. The change is then pushed to the
            // presentation and the menu.
            BarcodeReadType = msg.IsAssignmentsBarcodeTypeContinous
                ? BarcodeReadTypeEnum.Continuous
                : BarcodeReadTypeEnum.Normal;

            await OnBarcodeReadTypeChangedAsync();
        }

        #endregion

        #region Available context commands

        /// <summary>
        /// The order added here is the menu order: base options first, then barcode, read type,
        /// deletes, franchise, photos, confirm all and advance.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            var options = base.CreateProvidedContextCommands();

            AddBarcodeMenuOption(options);

            options.Add(OPTION_BARCODEREADTYPE);

            options.Add(new OptionExtended(Constants.OPTIONBASE_DELETESELECTED,
                    TextSource.GetText(Constants.OPTIONBASE_DELETESELECTED.ResourceKey),
                    ProcessOptionCommand));

            options.Add(new OptionExtended(Constants.OPTIONBASE_DELETEALL,
                    TextSource.GetText(Constants.OPTIONBASE_DELETEALL.ResourceKey),
                    ProcessOptionCommand));

            options.Add(new OptionExtended(Constants.OPTIONBASE_FRANCHISESELECTION,
                    TextSource.GetText(Constants.OPTIONBASE_FRANCHISESELECTION.ResourceKey),
                    ProcessOptionCommand));

            options.Add(OPTION_ADDPHOTOS);

            options.Add(new OptionExtended(Constants.OPTIONBASE_CONFIRMALLASSIGNMENTS,
                    TextSource.GetText(Constants.OPTIONBASE_CONFIRMALLASSIGNMENTS.ResourceKey),
                    ProcessOptionCommand));

            options.Add(OPTION_ADVANCE);

            return options;
        }

        /// <summary>
        /// Every option below except the read-type label is disabled while IsMenuOptionsVisible is
        /// true. Activity otherwise follows the current page or the presentation's flags.
        /// </summary>
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();

            // Advance
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADVANCE", o =>
            {
                // Advance needs a current page that reports it can submit.
                o.IsActive = CurrentPage != null && CurrentPage.CanSubmit
                            && !IsMenuOptionsVisible;

                // Falls back to false when the page, type or manager is missing, which gives the
                // forward icon and the default Advance text.
                var isAccept = CurrentPage?.AssignmentType?.AssignmentTypeManager
                                ?.ShowAcceptIconOnSubmit ?? false;

                o.ImageId = isAccept ? "ic_action_accept" : "ic_action_forward";

                o.Text = isAccept ? TextSource.GetText("Common_Accept")
                                    : OPTION_ADVANCE.Text;
            });

            // BarcodeReadType
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", o =>
            {
                // The label names the mode the toggle would switch to: while reading continuously,
                // it shows the normal-read text.
                o.Text = TypedPresentation.BarcodeReadType == BarcodeReadTypeEnum.Continuous
                    ? TextSource.GetText("Common_NormalRead")
                    : TextSource.GetText("Common_ContinuousRead");
            });

            // deleteSelected
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESELECTED", o =>
            {
                o.IsActive = !IsMenuOptionsVisible && CanDeleteAssignments;
            });

            // deleteAll
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETEALL", o =>
            {
                o.IsActive = !IsMenuOptionsVisible
                            && TypedPresentation.CanDeleteAllAssignments;
            });

            // franchiseSelection
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_FRANCHISESELECTION", o =>
            {
                o.IsActive = !IsMenuOptionsVisible
                            && TypedPresentation.CanSelectFranchise;
            });

            // A second update for the same id changes only the text. When the any-franchise option
            // is selected the label uses the select-franchise text, otherwise the any-franchise
            // text.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_FRANCHISESELECTION", o =>
            {
                o.Text = TypedPresentation.AnyFranchiseOptionSelected
                        ? TextSource.GetText("ServiceAssignmentView_MsgBoxOptions_SelectFranchise")
                        : TextSource.GetText("ServiceAssignmentView_MsgBoxOptions_AnyFranchise");
            });

            // addPhotos
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_ADDPHOTOS", o =>
            {
                o.IsActive = !IsMenuOptionsVisible
                            && TypedPresentation.CanAddPhotos;
            });

            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIMRALLASSIGNMENTS", o =>
            {
                o.IsActive = !IsMenuOptionsVisible
                            && TypedPresentation.CanConfirmAllAssignments;
            });
        }

        /// <summary>
        /// Returns true for every id handled here. Unknown ids go to the base class.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                // DeleteSelected
                case "MENUITEMID_DELETESELECTED":

                    // nothing selected
                    if (CurrentPage?.SelectedAssignments?.Count == 0)
                    {
                        return true;
                    }

                    // Deletes by service number and then empties the selection, so
                    // CanDeleteAssignments turns false on the next menu refresh.
                    await TypedPresentation.DeleteSelectedAssignmentsAsync(CurrentPage.SelectedAssignments.SafeSelect(s => s.ServiceNumber));

                    CurrentPage?.SelectedAssignments?.SafeClear();

                    // Raises change for the name "Assignments" so views bound to that name reload
                    // after the delete.
                    await RaisePropertyChanged("Assignments");

                    return true;

                // DeleteAll
                case "MENUITEMID_DELETEALL":

                    await TypedPresentation.DeleteAllAssignmentsAsync();
                    await RaisePropertyChanged("Assignments");

                    return true;

                // Franchise selection
                case "MENUITEMID_FRANCHISESELECTION":

                    await TypedPresentation.SetSelectedFranchiseAsync();
                    return true;

                // gallery
                case "MENUITEMID_ADDPHOTOS":

                    await NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(
                        new PhotoFreeCaptureParameters() { Mode = Mode, PhotosContext = PhotosContextEnum.FreeCapture });

                    return true;

                case "MENUITEMID_BARCODEREADTYPE":

                    await ToggleBarcodeReadTypeAsync();

                    return true;

                case "MENUITEMID_CONFIMRALLASSIGNMENTS":

                    // Marks every assignment as confirmed first, then submits through the same
                    // path as Advance.
                    await TypedPresentation.ConfirmAllAssignmentsAsync();

                    await TrySubmitAsync(TypedPresentation.Context, async () =>
                    {
                        await TypedPresentation.TrySubmitAsync();
                        await RaisePropertyChanged("Assignments");
                    });

                    return true;

                // Advance
                case "MENUITEMID_ADVANCE":

                    // Pages whose type has operations but no reason option collect an anomaly
                    // instead of submitting directly.
                    if (MustNavigateToAnomalyVm)
                    {
                        await NavigateToAnomalyVm();
                    }

                    else
                    {
                        await TrySubmitAsync(TypedPresentation.Context, async () =>
                        {
                            await TypedPresentation.TrySubmitAsync();
                            await RaisePropertyChanged("Assignments");
                        });
                    }

                    return true;

                case "MENUITEMID_BARCODE":

                    // The barcode option runs the same toggle command as the scanner control,
                    // passing no parameter.
                    BarcodeToggleCommand.Execute(null);

                    return true;

                default:

                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }
        #endregion

        #region Barcodes

        /// <summary>
        /// Resolved from the container on first access and cached in the field below.
        /// </summary>
        protected IVehiclesBarcodesManager VehiclesBarcodesManager => _vehiclesBarcodesManager
                ?? (_vehiclesBarcodesManager = MvvmCross.Mvx.IoCProvider.Resolve<IVehiclesBarcodesManager>());

        IVehiclesBarcodesManager _vehiclesBarcodesManager;

        /// <summary>
        /// The work is posted to the main thread as an async lambda, and this method returns
        /// without waiting for validation or processing. Reads are ignored when there is no current
        /// page.
        /// </summary>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            if (CurrentPage != null)
            {
                InvokeOnMainThread(async () =>
                {
                    // On an invalid code, the message goes to the page itself when its manager
                    // shows barcode details, and to a generic notification otherwise. A failure
                    // sound follows either way, and processing stops.
                    if (await CurrentPage.AssignmentType.AssignmentTypeManager.ValidateBarcodeAsync(barcodeText) == false)
                    {
                        if (CurrentPage.AssignmentType.AssignmentTypeManager.ShowsBarcodeDetails)
                        {
                            CurrentPage.CurrentBarcodeIsInvalid = true;
                            CurrentPage.CurrentBarcodeHasError = true;
                            CurrentPage.CurrentBarcodeMessage
                                = string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcodeText);
                        }
                        else
                        {
                            await NotificationManager.DelayedPublishAsync(
                                new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcodeText)), Constants.NOTIFICATIONCHANNEL_DEFAULT, true);
                        }

                        await BarcodeReadFeedback.FeedbackAsync(SoundTypeEnum.BarcodeReadKo);
                        return;
                    }

                    // Continuous mode
                    if (BarcodeReadType == BarcodeReadTypeEnum.Continuous)
                    {
                        // In continuous mode, when this barcode will raise a franchise question, a
                        // one-shot subscription is stored so that the scanner restarts once
                        // processing completes.
                        if (await TypedPresentation.CheckFranchiseQuestionExistsAsync(barcodeText, ServicePickTypeEnum.Normal))
                        {
                            _processBarcodeCompletedNotificationToken = NotificationManager.Subscribe<NotificationProcessBarcodeCompleteMessage>((notification)
                                    => OnProcessBarcodeCompletedAsync(barcodeText, true), TypedPresentation.Context);
                        }
                    }

                    // Empty text is not processed, although it has already passed through
                    // validation above.
                    if (!barcodeText.IsNullOrEmpty())
                    {
                        await TypedPresentation.ProcessBarcodeAsync(barcodeText, ServicePickTypeEnum.Normal);
                    }
                });
            }

            await Task.FromResult(true);
        }

        /// <summary>
        /// Unsubscribes before anything else so that a repeated completion message cannot restart
        /// the scanner a second time.
        /// </summary>
        private async Task OnProcessBarcodeCompletedAsync(string barcodeText, bool restartScanner)
        {
            // Remove subscription
            if (_processBarcodeCompletedNotificationToken != null)
            {
                NotificationManager.Unsubscribe(_processBarcodeCompletedNotificationToken);
                _processBarcodeCompletedNotificationToken = null;
            }

            // continuos mode restart scanner
            if (BarcodeReadType == BarcodeReadTypeEnum.Continuous && restartScanner)
            {
                // Restarts only if the read type is still continuous when processing completes. A
                // switch to normal in between leaves the scanner stopped.
                await BarcodeReader.ScanAsync(true);
            }
        }

        /// <summary>
        /// Passes true to the base toggle whatever the argument is, then copies the new type to the
        /// presentation and refreshes the menu.
        /// </summary>
        public override async Task ToggleBarcodeReadTypeAsync(bool publishInfoNotification = true)
        {
            await base.ToggleBarcodeReadTypeAsync(true);
            await OnBarcodeReadTypeChangedAsync();
        }

        public Task OnBarcodeReadTypeChangedAsync()
        {
            // Keeps the presentation's read type equal to this view model's type. The read-type
            // menu label is computed from the presentation's value.
            TypedPresentation.BarcodeReadType = BarcodeReadType;

            return UpdateAvailableContextCommandsAsync();
        }
        #endregion

        /// <summary>
        /// Changes the presentation's type only for an index inside the page list while the view is
        /// visible. For example, with 3 pages an index of 3 skips the change. The menu is refreshed
        /// in every case.
        /// </summary>
        public async void OnPageSelected(int pageIndex)
        {
            if (pageIndex >= 0 && AssignmentTypes.Count > pageIndex && IsViewVisible)
            {
                await TypedPresentation.ChangeAssignmentTypeAsync(AssignmentTypes[pageIndex].AssignmentType.AssignmentType);
                await RaisePropertyChanged("Assignments");
            }

            await UpdateAvailableContextCommandsAsync();
        }

        #region BackButton

        /// <summary>
        /// Leaves without asking only when the page is empty and its manager explicitly says no
        /// confirmation is needed. A missing manager makes the == false test fail, so the user is
        /// asked.
        /// </summary>
        protected override async void OnBack()
        {
            var goBackToMainView = false;

            if (CurrentPage.Assignments.Count() == 0
                && CurrentPage.AssignmentType.AssignmentTypeManager?.MustAskConfirmationOnExitIfEmpty == false)
            {
                goBackToMainView = true;
            }
            else
            {
                // A missing manager selects the default cancel message, which is passed as null
                // text.
                var isDefaultCancelMessage = CurrentPage.AssignmentType.AssignmentTypeManager?.IsConfirmationOnExitIfEmptyDefaultMessage ?? true;

                // Only an answer of Yes leads back. Any other answer keeps the user on the screen.
                goBackToMainView = ((NotificationQuestionAnswerResult)await NotificationManager.PublishAsync<NotificationResultWithParameters>( // await is mandatory
                    new NotificationCancelConfirmationMessage(null, isDefaultCancelMessage 
                            ? null
                            : TextSource.GetText("Message_Question_ConfirmExitCurrentDisplay")),
                    Constants.NOTIFICATIONCHANNEL_DEFAULT)).Answer
                            == NotificationTwoWayAnswersEnum.Yes;
            }

            if (goBackToMainView)
            {
                // delete pending assignment and photos
                await CurrentPage.AssignmentType.AssignmentTypeManager.CancelAssignmentsAsync();

                await AnalyticsManager.ScreenCancelledAsync(this, await GetHintForAnalyticsAsync());

                ClearPagesSubscriptions();

                // The logged user's profile decides the destination: the routes screen, replacing
                // the current view, when the profile's main view is routes, otherwise the main
                // view.
                var loggedUserProfile = await ProfileParametersFactory.LoadAndGetInstanceAsync();

                var profileMainIsRoutes = await loggedUserProfile.ProfileMainIsRoutesAsync();

                if (profileMainIsRoutes.Item1)
                {
                    await NavigateAsync<RoutesViewModel, RoutesParameters>(
                           new RoutesParameters() { ManagementType = profileMainIsRoutes.Item2 },
                           NavigationStackModeEnum.Replace);
                }

                else
                {
                    OnGoToMain();
                }

                // Cancel barcode reader scanner always
                await BarcodeReader.CancelScanAsync();
            }
        }
        #endregion

        #region IExecutioNViewModel

        /// <summary>
        /// Returns true when there is nothing to cancel or when the user confirms the exit, and
        /// false when the user declines.
        /// </summary>
        public async override Task<bool> CancelExecutionAsync(bool gotoMain)
        {

            if (CurrentPage == null
                    || CurrentPage.Assignments == null
                    || CurrentPage.AssignmentType == null)
            {
                return true;
            }

            if (CurrentPage.Assignments.Count() == 0)
            {
                // As in OnBack, an empty page skips the question only when the manager is present
                // and returns false.
                if (CurrentPage.AssignmentType.AssignmentTypeManager?.MustAskConfirmationOnExitIfEmpty == false)
                {
                    return true;
                }
            }

            var isDefaultCancelMessage = CurrentPage.AssignmentType.AssignmentTypeManager?.IsConfirmationOnExitIfEmptyDefaultMessage ?? true;

            var shouldExit = ((NotificationQuestionAnswerResult)await NotificationManager.PublishAsync<NotificationResultWithParameters>( // await is mandatory
                               new NotificationCancelConfirmationMessage(null, isDefaultCancelMessage
                                   ? null
                                   : TextSource.GetText("Message_Question_ConfirmExitCurrentDisplay")),
                               Constants.NOTIFICATIONCHANNEL_DEFAULT)).Answer
                        == NotificationTwoWayAnswersEnum.Yes;

            if (shouldExit)
            {
                // Runs the shared cancel path with the caller's gotoMain flag before reporting
                // success.
                await this.CancelCurrentExecutionAsync(gotoMain);
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// The base class handles the message first, then the result chooses what happens next:
        /// stay, report missing photos, go to valorization, or leave.
        /// </summary>
        protected async override Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            await base.OnSubmitResultAsync(submitMessage);
            if (submitMessage.Result == SubmitResultEnum.Error)
            {
                // Returns right after the error notification, so the screen and the scanner stay
                // as they are.
                await this.PublishErrorNotificationAsync(submitMessage.Message);

                // Don't allow navigation to the main view
                return;
            }

            else if (submitMessage.Result == SubmitResultEnum.MissingPhotoFiles)
            {
                await OnSubmiteErrorMissingFilesAsync(TextSource.GetText("FinishExecutionResultEnum_ErrorMissingPhotoFiles"));
            }

            // go to valorization views
            else if (submitMessage.Result == SubmitResultEnum.MissingValorizations)
            {
                // Opens the valorization screen with the same mode, then stops the scanner.
                await NavigateAsync<ValorizationViewModel, ValorizationParameters>
                            (new ValorizationParameters { Mode = Mode });
                await BarcodeReader.CancelScanAsync();
            }

            // Go to main
            else
            {
                var profileParametersList = await ProfileParametersFactory.LoadAndGetInstanceAsync();

                var userAllowsServices = await profileParametersList.UserProfileAllowsServicesAsync();

                var userAllowsVehicles = await profileParametersList.UserProfileAllowsVehiclesAsync();

                // Users whose vehicle permission is dispatch loading or dispatch ownerless, and
                // who have no service permission, go to the routes screen with the navigation
                // stack cleared.
                if ((userAllowsVehicles == RouteTypeEnum.DispatchLoading ||
                        userAllowsVehicles == RouteTypeEnum.DispatchOwnerless) && !userAllowsServices)
                {
                    await NavigateAsync<RoutesViewModel, RoutesParameters>(
                               new RoutesParameters() { ManagementType = userAllowsVehicles }
                               , NavigationStackModeEnum.Clear);

                    return;
                }
                
                // All other users return to the main view in the current mode, after which page
                // subscriptions and the scanner are released.
                await NavigateAsync<MainViewModel, MainParameters>(
                       new MainParameters()
                       {
                           NavigationParameters = new MainViewModelNavigationParameters()
                           {
                               Mode = Mode
                           }
                       });

                ClearPagesSubscriptions();

                await BarcodeReader.CancelScanAsync();
            }
        }

        #region Anomalies

        /// <summary>
        /// Uses the state whose code is the selected operation's id as the anomaly. Service numbers
        /// are joined with "|", so services S1 and S2 become "S1|S2".
        /// </summary>
        private async Task NavigateToAnomalyVm()
        {
            var anomalyState = await StatesList.GetStateByG3CodeAsync(TypedPresentation.CurrentAssignmentType.SelectedAssignmentOperation.Id);

            var ServicesNumbersList = CurrentPage.Assignments.Select(a => a.ServiceNumber).ToList();

            // IsDelivery is true when every associated service type is distribution or luggage.
            // All returns true for an empty list.
            var IsDelivery = CurrentPage.AssignmentType.AssignmentTypeManager.GetAssociatedServiceTypes()
                                .All(s => s == ServiceTypeEnum.Distribution
                                            || s == ServiceTypeEnum.Luggage);

            // First needs at least one assignment on the page. CountVolumes adds up the volumes
            // read across all assignments.
            await NavigateAsync<AnomalyViewModel, AnomalyParameters>(
                    new AnomalyParameters()
                    {
                        ServicesNumbers = string.Join("|", ServicesNumbersList),
                        ServiceNumber = CurrentPage.Assignments.First().ServiceNumber,
                        CountVolumes = CurrentPage.Assignments.Sum(s => s.VolumesRead),
                        Anomaly = new Anomaly { Description = anomalyState.Name, State = anomalyState },
                        IsDelivery = IsDelivery,
                        AnomalyNavigationOrigin = AnomalyOrigin.MarkServices
                    }
                );
        }

        #endregion
        /// <summary>
        /// Does nothing when there are no pages. Otherwise it asks each page to drop its own
        /// subscriptions before this screen is left.
        /// </summary>
        private void ClearPagesSubscriptions()
        {
            if (AssignmentTypes.IsNullOrEmpty())
            {
                return;
            }

            foreach (var assignmentType in AssignmentTypes)
            {
                assignmentType.ClearSubscriptions();
            }
        }

        /// <summary>
        /// Removes every page except the one for the presentation's current type, so the user
        /// cannot swipe away. With a single page nothing is removed.
        /// </summary>
        public void BlockSwipe()
        {
            // remove other tabs when current tab contains assignments for operations
            if (AssignmentTypes.Count > 1)
            {
                AssignmentTypes.SafeRemoveAll(t => t.AssignmentType != TypedPresentation.CurrentAssignmentType);
            }

            UpdateAvailableContextCommandsAsync();
        }
        /// <summary>
        /// Selection changes affect whether delete-selected is active, so the menu is recomputed.
        /// </summary>
        public void OnAssignmentSelected()
        {
            UpdateAvailableContextCommandsAsync();
        }

        /// <summary>
        /// Drops a pending barcode-completed subscription so its callback cannot run after
        /// disposal.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (_processBarcodeCompletedNotificationToken != null)
            {
                NotificationManager.Unsubscribe(_processBarcodeCompletedNotificationToken);
                _processBarcodeCompletedNotificationToken = null;
            }

            base.DisposeManagedResources();
        }

        protected override Task<string> GetHintForAnalyticsAsync()
        {
            // The hint is the current page's assignment type name, or null when there is no
            // current page.
            return Task.FromResult(CurrentPage?.AssignmentType.AssignmentType.ToString());
        }

    }
}
