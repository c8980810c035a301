/*
 * Records scanned or typed volume barcodes against the service numbers passed in navigation,
 * showing them as one group per service. Prepare stores the parameters and gets an execution
 * object from VolumesReceivedExecutionFactory, and every later step (hint, title, validation,
 * adding, deleting, loading, saving) goes through that object, so Prepare must run before
 * Initialize. Barcodes from the scanner or the accept command go through AddVolume, which
 * validates and adds them on a background task and updates the matching group on the main thread.
 * Context menu options delete the selected volumes, toggle the barcode reader, or save and leave
 * the screen.
 */
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Models.VolumesReceived;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived.Execution;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Presentation.Logic.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived
{
    public class VolumesReceivedViewModel :
        PelviDorViewModel,
        IExecutionViewModel,
        IMvxViewModel<VolumesReceivedParameters>
    {
        #region Constants

        public const string DELIVERY_ID = "ic_list_send_green";


        #endregion

        #region Attributes

        private string _regex = "";
        private string _icon = "";
        private string _hint = "";
        private string _parameterTitle = "";
        private string _pageTitle = "";
        private string _pageSubTitle = string.Empty;
        private string _barcodeNumber = string.Empty;
        private ObservableCollection<VolumesReceivedGroupItem> _groupedVolumes = new ObservableCollection<VolumesReceivedGroupItem>();
        /// <summary>
        /// Subscription to the current selection collection; it is replaced whenever the collection
        /// is, so only the current one triggers menu updates.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription _selectedVolumesReceivedChangedToken;
        /// <summary>
        /// Set once in Prepare and used by every load, validation, add, delete and save.
        /// </summary>
        private VolumesReceivedExecutionBase _volumesReceivedExecution;
        private bool _barcodeValid;
        private string _errorMessage;

        private ObservableCollection<VolumeReceived> _selectedGroupedVolumes;
        private string _hintValue;
        /// <summary>
        /// Chooses where ExitViewModelAsync goes: back to valorization, or closing this context.
        /// </summary>
        private bool _isAnomalyContext;

        private readonly ICommand _acceptBarcodeCommand;

        #endregion

        #region Properties

        protected VolumesReceivedParameters NavigationParameter { get; private set; }

        /// <summary>
        /// PageTitle has no setter; Initialize writes the field and raises the change by hand.
        /// </summary>
        public override string PageTitle
        {
            get { return _pageTitle; }
        }

        public string PageSubTitle
        {
            get { return _pageSubTitle; }
            set
            {
                if (_pageSubTitle != value)
                {
                    _pageSubTitle = value;
                    this.RaisePropertyChanged(() => this.PageSubTitle);
                }
            }
        }

        /// <summary>
        /// Indica el número del código de barras
        /// </summary>
        public string BarcodeNumber
        {
            get
            {
                return _barcodeNumber;
            }

            set
            {
                if (_barcodeNumber != value)
                {
                    _barcodeNumber = value;

                    this.RaisePropertyChanged(() => this.BarcodeNumber);
                    // Every change of the typed barcode is validated at once, so BarcodeValid and
                    // ErrorMessage follow the user's typing.
                    ValidateManualInputBarcodeFormat();
                }
            }
        }

        /// <summary>
        /// Indica si el código de barras es válido
        /// </summary>
        public bool BarcodeValid
        {
            get
            {
                return _barcodeValid;
            }

            set
            {
                if (_barcodeValid != value)
                {
                    _barcodeValid = value;

                    this.RaisePropertyChanged(() => this.BarcodeValid);
                }
            }
        }

        /// <summary>
        /// Indica el error recibido al leer el código
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {

                // Unlike the other setters, this raises PropertyChanged on every assignment, even
                // when the value is the same.
                _errorMessage = value;
                this.RaisePropertyChanged(() => this.ErrorMessage);
            }

        }

        public ObservableCollection<VolumesReceivedGroupItem> GroupedVolumes
        {
            get => _groupedVolumes;
            set
            {
                if (_groupedVolumes != value)
                {
                    _groupedVolumes = value;
                    RaisePropertyChanged(() => GroupedVolumes);
                }
            }
        }

        [PropagateCollectionChange]
        public ObservableCollection<VolumeReceived> SelectedGroupedVolumes
        {
            get => _selectedGroupedVolumes;
            set
            {
                if (_selectedGroupedVolumes != value)
                {
                    _selectedGroupedVolumes = value;

                    // The old subscription is disposed first, so a replaced collection no longer
                    // refreshes the menu.
                    if (_selectedVolumesReceivedChangedToken != null)
                    {
                        _selectedVolumesReceivedChangedToken.Dispose();
                        _selectedVolumesReceivedChangedToken = null;
                    }

                    // A weak subscription keeps the collection from holding this view model alive
                    // through the handler.
                    _selectedVolumesReceivedChangedToken = _selectedGroupedVolumes.WeakSubscribe(this.OnSelectedVolumesReceivedChanged);
                    RaisePropertyChanged(() => SelectedGroupedVolumes);
                }
            }
        }


        /// <summary>
        /// False until Prepare has stored a parameter.
        /// </summary>
        public bool IsDeliveryType => this.NavigationParameter?.IsDeliveryType ?? false;

        public string HintValue
        {
            get => _hintValue;
            set
            {
                _hintValue = value;
                RaisePropertyChanged(() => HintValue);
            }
        }

        public ICommand AcceptBarcodeCommand => _acceptBarcodeCommand;
        #endregion

        #region Constructor
        public VolumesReceivedViewModel(
            IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _acceptBarcodeCommand = new MvxCommand(OnAcceptBarcode);
        }

        #endregion

        #region Methods

        #region Public Methods

        public void Prepare(VolumesReceivedParameters parameter)
        {
            this.NavigationParameter = parameter;
            // The execution object chosen here decides the rules and data for the whole screen.
            _volumesReceivedExecution = VolumesReceivedExecutionFactory.GetExecution(parameter);
            _isAnomalyContext = parameter.IsAnomalyContext;
            _regex = parameter.Regex; _icon = parameter.Icon; _hint = parameter.Hint; _parameterTitle = parameter.Title;
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // base.Initialize runs first; the hint and title come from the execution object before
            // the volumes are loaded.
            HintValue = _volumesReceivedExecution.GetHint();
            _pageTitle = _volumesReceivedExecution.GetPageTitle();
            // Raised explicitly because PageTitle is read-only and the field was written directly.
            await RaisePropertyChanged(() => PageTitle);
            await LoadVolumesReceivedAsync();
        }

        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> availableContextCommands = base.CreateProvidedContextCommands();

            // Only the delete option is built here, with localized text and the shared option
            // handler; the other three are added as they are.
            availableContextCommands.Add(new OptionExtended(Constants.OPTIONBASE_DELETESELECTED, this.TextSource.GetText(Constants.OPTIONBASE_DELETESELECTED.ResourceKey), this.ProcessOptionCommand));
            availableContextCommands.Add(OPTION_BARCODEREADTYPE);
            availableContextCommands.Add(OPTION_BARCODE);
            availableContextCommands.Add(OPTION_ADVANCE);

            return availableContextCommands;
        }

        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // Activate/deactivate deleted item contextual option
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_DELETESELECTED", (context) =>
            {
                // With a null selection, the lifted comparison null > 0 is false, so delete is
                // active only when the menu options are hidden and at least one volume is
                // selected.
                context.IsActive = !IsMenuOptionsVisible && SelectedGroupedVolumes?.Count() > 0;
            });

            // Update barcode read type text
            this.AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODEREADTYPE", (context) =>
            {
                // The text shows the current reader mode: OneRead gives the normal-read label, any
                // other mode the continuous-read label.
                context.Text = this.BarcodeReadType == BarcodeReadTypeEnum.OneRead ? this.TextSource.GetText("Common_NormalRead") : this.TextSource.GetText("Common_ContinuousRead");
            });

        }

        /// <summary>
        /// Returns true for the ids handled here; any other id is passed to the base class.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOptionId)
        {
            switch (selectedOptionId)
            {
                case "MENUITEMID_DELETESELECTED":
                    await DeleteVolumesAsync();
                    return true;
                case "MENUITEMID_BARCODE":
                    this.BarcodeToggleCommand.Execute(null);
                    return true;
                case "MENUITEMID_ADVANCE":
                    // Order matters: the execution is saved before leaving, and only then is a
                    // delayed refresh for the PackageList detail items published.
                    await _volumesReceivedExecution.SaveExecutionAsync();
                    await ExitViewModelAsync();
                    await this.NotificationManager.DelayedPublishAsync(new NotificationDetailItemRefreshMessage(this, ALVIVODetailItemTypeEnum.PackageList), "DEFAULT", true);
                    return true;
                default:
                    return await base.ProcessOptionAsync(selectedOptionId);
            }
        }

        private void OnAcceptBarcode()
        {
            AddVolume(BarcodeNumber);
        }

        /// <summary>
        /// Returns at once; the validation and add run in the background inside AddVolume.
        /// </summary>
        protected override Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            AddVolume(barcodeText);
            return Task.FromResult(true);
        }

        private void AddVolume(string barcode)
        {
            // Not awaited, so the caller returns straight away while the work runs on the thread
            // pool.
            Task.Run(async () =>
            {
                await ValidateBarcodeAsync(barcode);
                // BarcodeValid was just written by ValidateBarcodeAsync, so it reflects this
                // barcode.
                if (BarcodeValid)
                {
                    var result = await _volumesReceivedExecution.AddVolumeAsync(barcode);
                    // A failed add leaves the groups unchanged, but the error text is still
                    // cleared below because the barcode itself passed validation.
                    if (result.Success)
                    {
                        UpdateGroupWithNewVolume(result.ServiceNumber, result.VolumeNumber, "");
                    }
                }

                if (BarcodeValid)
                {
                    ErrorMessage = null;

                }

                else ErrorMessage = TextSource.GetText("Message_Error_InvalidBarcode");
                // Refreshes the menu so the delete and reader options match the new state.
                await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.DynamicOptionsAndCommands, "DEFAULT");

            });
        }

        private void UpdateGroupWithNewVolume(string serviceNumber, int volumeNumber, string volumeReference)
        {
            // The volume is looked up off the main thread; only the bound group is changed on the
            // main thread.
            VolumeReceived newVolume = _volumesReceivedExecution.GetVolume(serviceNumber, volumeNumber, volumeReference);
            this.InvokeOnMainThread(() =>
            {
                // Groups are keyed by service number, as built in LoadVolumesReceivedAsync.
                var currentGroup = GroupedVolumes.FirstOrDefault(g => g.Id == serviceNumber);
                currentGroup.AddChild(newVolume);
                // The group's summary text is recomputed after the child is added, so it includes
                // the new volume.
                currentGroup.Volumes = _volumesReceivedExecution.GetGroupVolumeInfo(serviceNumber);
            }, true);

        }


        /// <summary>
        /// An empty barcode is rejected silently; a barcode that fails the execution's check plays
        /// the error sound and publishes a delayed message containing the code before being marked
        /// invalid.
        /// </summary>
        private async Task ValidateBarcodeAsync(string barcode)
        {
            if (string.IsNullOrEmpty(barcode))
            {
                BarcodeValid = false;
                return;
            }
            if (!_volumesReceivedExecution.ValidateBarcode(barcode))
            {
                Device.PlaySound(SoundTypeEnum.Error);
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, String.Format(TextSource.GetText("Label_Message_InvalidCode"), barcode)), "DEFAULT", true);
                BarcodeValid = false;
                return;
            }
            BarcodeValid = true;
        }

        /// <summary>
        /// Here an empty field counts as valid, unlike ValidateBarcodeAsync, so clearing the input
        /// removes the error; no sound or notification is produced.
        /// </summary>
        private void ValidateManualInputBarcodeFormat()
        {
            BarcodeValid = true;
            if (!BarcodeNumber.IsNullOrEmpty())
            {
                BarcodeValid = _volumesReceivedExecution.ValidateBarcode(BarcodeNumber);
            }

            if (BarcodeValid)
            {
                ErrorMessage = null;
            }
            else ErrorMessage = TextSource.GetText("Message_Error_InvalidBarcode");
        }

        private void OnSelectedVolumesReceivedChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Fired without awaiting, on every change to the selection.
            UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.DynamicOptionsAndCommands, "DEFAULT");
        }

        private async Task DeleteVolumesAsync()
        {
            // After deleting, the whole list is rebuilt, which also replaces the selection with a
            // new empty collection.
            await _volumesReceivedExecution.DeleteVolumesAsync(SelectedGroupedVolumes);
            await LoadVolumesReceivedAsync();
            await UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.DynamicOptionsAndCommands, "DEFAULT");
        }

        private async Task LoadVolumesReceivedAsync()
        {
            await this.DoWorkAsync(() =>
            {
                // With ServiceNumbers null the count is 0; for example, three services on a
                // delivery give "3 " followed by the localized deliveries title.
                int numServices = NavigationParameter.ServiceNumbers?.Count() ?? 0;
                string resultText = TextSource.GetText(NavigationParameter.IsDeliveryType ? "MainCategory_Deliveries_Title" : "MainCategory_Pickings_Title");
                PageSubTitle = $"{numServices} {resultText}";
                var groupedVolumesReceived = new List<VolumesReceivedGroupItem>();
                foreach (var serviceNumber in NavigationParameter.ServiceNumbers)
                {

                    var volumesReceived = _volumesReceivedExecution.GetVolumesReceived(serviceNumber);
                    string volumeInfo = _volumesReceivedExecution.GetGroupVolumeInfo(serviceNumber);
                    // Each group uses the service number as both its id and its title, and starts
                    // collapsed.
                    var group = new VolumesReceivedGroupItem(serviceNumber, serviceNumber, volumesReceived, volumeInfo) { IsTitleVisible = true, IsExpanded = false };
                    groupedVolumesReceived.Add(group);
                }
                // The groups are built off the UI thread and then swapped in on the main thread;
                // the new selection goes through its setter, so it gets a fresh subscription.
                this.InvokeOnMainThread(() =>
                {
                    this.GroupedVolumes = new ObservableCollection<VolumesReceivedGroupItem>(groupedVolumesReceived);
                    this.SelectedGroupedVolumes = new ObservableCollection<VolumeReceived>();
                    // Raised again explicitly, so bindings refresh even if a setter saw no change.
                    this.RaisePropertyChanged(() => GroupedVolumes);
                    this.RaisePropertyChanged(() => SelectedGroupedVolumes);
                }, true);
                return Task.FromResult(true);
            }, TextSource.GetText("Message_Busy_Loading"));
        }

        protected override void OnBack()
        {
            base.OnBack();
            // Navigation away is started but not awaited.
            ExitViewModelAsync();
        }

        private Task ExitViewModelAsync()
        {
            // Outside anomaly context, the screen goes to ValorizationViewModel in
            // FirstExecutionByRestart mode without changing the navigation stack; in anomaly
            // context it closes its own context instead.
            if (!_isAnomalyContext)
                return NavigateAsync<ValorizationViewModel, ValorizationParameters>(new ValorizationParameters()
                {
                    Mode = InitializeModeEnum.FirstExecutionByRestart
                }, NavigationStackModeEnum.DontModifyNavigationStack);

            CloseAndRemoveContext(this);
            return Task.FromResult(true);
        }
        #endregion

        #endregion
    }
}
