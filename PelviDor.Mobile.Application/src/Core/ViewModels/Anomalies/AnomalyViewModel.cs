/*
 * Runs the screen where the user completes the items an anomaly's state asks for, such as photos,
 * a signature, volumes, barcodes, text, lists, multi-select lists and points, and then confirms
 * it. Prepare copies the navigation parameters into fields and picks an execution strategy from
 * the navigation origin. Initialize builds the detail items and behaviours through a factory,
 * loads list options, hands the commands to the items and refreshes the context menu. Item changes
 * and refresh messages recompute the menu state. Confirm either submits the collected values
 * through the assignment presentation or builds an issue from the shared current execution and
 * registers it on a service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemsTypes;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Plugins.Courier.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Signatures;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Services.ApplicationContext;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;


namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
    public class AnomalyViewModel : CourierBaseViewModel, IExecutionViewModel, IMvxViewModel<AnomalyParameters>
    {
        #region Properties
        /// <summary>
        /// Number of entries in the pipe-separated service list, e.g. "A|B|C" gives 3; above 1
        /// selects the multi-service subtitle, and it is passed to proof items on refresh.
        /// </summary>
        private int _countServices;
        /// <summary>
        /// Volume count from the parameters, shown only in the subtitle.
        /// </summary>
        private int _countVolumes;
        /// <summary>
        /// Supplies the page title, the state parameters used to build the items, the issue code
        /// and the text shown on the signature screen.
        /// </summary>
        private Anomaly _currentAnomaly;
        /// <summary>
        /// Created lazily on the first scan that reaches a Text item, then reused for later scans.
        /// </summary>
        private BarcodeManagerSelector _barcodeManagerSelector;
        /// <summary>
        /// Chooses the execution strategy, the confirm path, the photo context, whether signature
        /// items refresh and which service number the issue is registered against.
        /// </summary>
        private AnomalyOrigin _navigationOrigin;
        /// <summary>
        /// Chooses between the delivery and picking error texts for empty point lists, and is
        /// forwarded to the volumes screen.
        /// </summary>
        private bool _isDeliveryType;
        /// <summary>
        /// Strategy from AnomalyExecutionFactory; photo counts, volume reads, service numbers and
        /// signature state are all asked of it.
        /// </summary>
        private AnomalyExecutionBase _anomalyExecution;
        /// <summary>
        /// Count from the parameters passed to every barcode list item on refresh, whatever values
        /// the item already holds.
        /// </summary>
        private int _countBarcodes;
        private ServicePickTypeEnum _pickType;
        private string _courierSubTitle;
        /// <summary>
        /// Set only for the CourierService origin; elsewhere it stays 0, so the confirm icon stays
        /// the accept one.
        /// </summary>
        private int _totalVolumes;

        /// <summary>
        /// Single service number used in the single-service subtitle and as the last selected
        /// service when KeepSelected navigates on.
        /// </summary>
        private string _serviceNumber = "";
        /// <summary>
        /// Pipe-separated list; it is split once for the count and again to build the KeepSelected
        /// service map.
        /// </summary>
        private string _serviceNumbers = "";
        /// <summary>
        /// Both initial observation values are handed unchanged to the detail item factory.
        /// </summary>
        private string _initialObservations = "";
        private string _initialObservationsParameterId = "";
        /// <summary>
        /// This value and the next two are filled only for CourierService and are only forwarded to
        /// the affected volumes screen and the courier operation.
        /// </summary>
        private string _labelCode = "";
        private string _phoneNumber = "";
        private string _notes = "";
        /// <summary>
        /// String form of the parameter's VolumeId for CourierService, empty otherwise; it is
        /// passed to RegisterIssueAsync and converted back to int when the deposit state is set.
        /// </summary>
        private string _volumeId = "";
        /// <summary>
        /// Identifier sent to the courier cancel call and to the operation recorded after it.
        /// </summary>
        private string _serviceNumberWithBarcodeId = "";

        private string _pageTitle = "";
        private string _subTitle;
        /// <summary>
        /// Set only through LoadDetailItemnListOptions, which also points the list back to this
        /// view model.
        /// </summary>
        private ALVIVODetailItemList _detailItemList;
        /// <summary>
        /// Starts as an empty collection, so menu checks that run before Initialize find no items.
        /// </summary>
        private ObservableCollection<ALVIVODetailItem> _detailItems = new ObservableCollection<ALVIVODetailItem>();
        /// <summary>
        /// Set in Initialize from the factory; holds the Behaviour entries whose Function text
        /// changes how submission behaves.
        /// </summary>
        private ObservableCollection<ALVIVODetailItem> _behaviours;

        public override bool CanChangeBarcodeReadType { get { return false; } }

        public override string PageTitle
        {
            get { return _pageTitle; }
            protected set
            {
                // Raises the change only on a real change, so setting the same title twice sends
                // no extra notification.
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    RaisePropertyChanged(() => PageTitle);
                }
            }
        }

        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => SubTitle);
                }
            }
        }

        public ALVIVODetailItemList DetailItemList
        {
            get { return _detailItemList; }
            private set
            {
                if (_detailItemList != value)
                {
                    _detailItemList = value;
                    RaisePropertyChanged(() => DetailItemList);
                }
            }
        }

        public ObservableCollection<ALVIVODetailItem> DetailItems
        {
            get { return _detailItems; }
            private set
            {
                if (_detailItems != value)
                {
                    _detailItems = value;
                    RaisePropertyChanged(() => DetailItems);
                }
            }
        }

        public ObservableCollection<ALVIVODetailItem> Behaviours
        {
            get { return _behaviours; }
            private set
            {
                if (_behaviours != value)
                {
                    _behaviours = value;
                    RaisePropertyChanged(() => Behaviours);
                }
            }
        }

        /// <summary>
        /// Used only when the origin is MarkServices, both for its context and for its submit call.
        /// </summary>
        public ServiceAssignmentPresentation AssignmentsPresentation => PresentationContainer.Assignment;
        #endregion

        #region Commands Definitions
        /// <summary>
        /// Each command is built once in the constructor and handed to the matching detail items on
        /// refresh, so the item buttons call back into this view model.
        /// </summary>
        private readonly ICommand _takePhotoCommand;
        private readonly ICommand _signatureCommand;
        private readonly ICommand _deleteSignatureCommand;
        private readonly ICommand _changeVolumesCommand;
        private readonly ICommand _takeBarcodesCommand;
        private readonly ICommand _takeMultiSelectListValuesCommand;

        public ICommand TakePhotoCommand => _takePhotoCommand;
        public ICommand SignatureCommand => _signatureCommand;
        public ICommand DeleteSignatureCommand => _deleteSignatureCommand;
        public ICommand ChangeVolumesCommand => _changeVolumesCommand;
        public ICommand TakeBarcodesCommand => _takeBarcodesCommand;
        public ICommand TakeMultiSelectListValuesCommand => _takeMultiSelectListValuesCommand;

        #endregion


        public AnomalyViewModel(IServicesFacade servicesFacade)
            : base(servicesFacade)
        {
            _takePhotoCommand = new MvxCommand(OnTakePhoto);
            _signatureCommand = new MvxCommand(OnSignature);
            _deleteSignatureCommand = new MvxCommand(OnDeleteSignature);
            _changeVolumesCommand = new MvxCommand(OnVolumesChange);
            _takeBarcodesCommand = new MvxCommand(OnTakeBarcodes);
            // The generic command receives the multi-select item that was clicked, so one command
            // serves every such item.
            _takeMultiSelectListValuesCommand = new MvxCommand<ALVIVODetailItemMultiSelectList>(OnTakeMultiSelectListValues);
        }
        /// <summary>
        /// Adds the barcode and confirm options to the base menu; whether they are active is
        /// decided in UpdateAvailableContextCommands.
        /// </summary>
        protected override IList<IOption> CreateProvidedContextCommands()
        {
            IList<IOption> result = base.CreateProvidedContextCommands();
            result.Add(OPTION_BARCODE);
            result.Add(OPTION_CONFIRM);
            return result;
        }
        public override void UpdateAvailableContextCommands()
        {
            base.UpdateAvailableContextCommands();
            // Barcode scanning only matters for Text items, so the option is active only with a
            // Text item present and the options panel closed.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_BARCODE", o =>
            {
                o.IsActive = !IsMenuOptionsVisible && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.Text);
            });
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o =>
            {
                // Confirm stays disabled until every detail item reports IsValid; an empty item
                // list counts as valid.
                o.IsActive = !IsMenuOptionsVisible && AllMandatoryItemsExecuted();
            });
            // A second update of the same option sets the icon: in the courier flow 2 processed
            // volumes give the forward icon, while 1 or the default 0 gives accept.
            AvailableContextCommands.SafeUpdateOption("MENUITEMID_CONFIRM", o =>
            {
                o.ImageId = _totalVolumes > 1 ? "ic_action_forward" : "ic_action_accept";
            });
        }
        /// <summary>
        /// Returning true marks the option as handled here; any other id goes to the base class.
        /// </summary>
        public override async Task<bool> ProcessOptionAsync(string selectedOption)
        {
            switch (selectedOption)
            {
                case "MENUITEMID_BARCODE":
                    BarcodeToggleCommand.Execute(null);
                    return true;

                case "MENUITEMID_CONFIRM":
                    if (_navigationOrigin == AnomalyOrigin.MarkServices)
                    {
                        // For MarkServices the values are collected at the moment of confirming
                        // and submitted through the assignment presentation inside TrySubmitAsync
                        // with its context.
                        await TrySubmitAsync(AssignmentsPresentation.Context, () => AssignmentsPresentation.TrySubmitAsync(GetDetailItemsValues()));

                    }
                    else
                    {
                        // Every other origin builds and registers the issue directly.
                        await SubmitIssueAsync();
                    }

                    return true;

                default:
                    return await base.ProcessOptionAsync(selectedOption);
            }
        }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, and Initialize reads every field set here, so
        /// these assignments must stay in Prepare.
        /// </summary>
        public void Prepare(AnomalyParameters parameter)
        {
            _isDeliveryType = parameter.IsDelivery;
            _serviceNumbers = parameter.ServicesNumbers;
            // ServicesNumbers must not be null; an empty string still counts as 1 because Split
            // returns one empty element.
            _countServices = parameter.ServicesNumbers.Split('|').ToList().Count();
            _countVolumes = parameter.CountVolumes;
            _serviceNumber = parameter.ServiceNumber;
            _currentAnomaly = parameter.Anomaly;
            _navigationOrigin = parameter.AnomalyNavigationOrigin;
            // The strategy chosen here is used by all later refresh, signature and volume calls,
            // so the origin must be set first.
            _anomalyExecution = AnomalyExecutionFactory.GetAnomalyExecution(_navigationOrigin);
            _initialObservations = parameter.InitialObservations;
            _initialObservationsParameterId = parameter.InitialObservationsStateParameterId;
            _countBarcodes = parameter.CountBarcodes;
            // Courier-only fields; for other origins they keep their defaults of empty strings and
            // 0.
            if (_navigationOrigin == AnomalyOrigin.CourierService)
            {
                _labelCode = parameter.LabelCode;
                _phoneNumber = parameter.PhoneNumber;
                _notes = parameter.Notes;
                _pickType = parameter.PickType;
                _courierSubTitle = parameter.CourierSubTitle;
                // Reads the first entry of the shared current execution, so that execution must
                // already hold at least one service, or First throws.
                _totalVolumes = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.VolumesProcessed;
                _volumeId = parameter.VolumeId.ToString();
                _serviceNumberWithBarcodeId = GetServiceNumberWithBarcodeId(_serviceNumber, _volumeId);
            }
        }
        /// <summary>
        /// Order matters: items must exist before they are refreshed, list options are loaded after
        /// commands are wired, and the menu is refreshed last so it sees the final item state.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();

            // Page Title
            PageTitle = _currentAnomaly?.Description;

            // subtitle
            if (_countServices > 1)
            {
                // Multi-service subtitle formats the service count and volume count; the
                // single-service one formats the service number and volume count.
                SubTitle = string.Format(TextSource.GetText("Label_SubTitle_AssignAnomalyMultiService"), _countServices, _countVolumes);
            }
            else
            {
                SubTitle = string.Format(TextSource.GetText("Label_SubTitle_AssignAnomalySingleService"), _serviceNumber, _countVolumes);
            }

            // The factory is resolved from the container on each initialisation rather than kept
            // in a field.
            IMRWDetailItemsFactory detailItemsFactory = Mvx.IoCProvider.Resolve<IMRWDetailItemsFactory>();

            string culture = await GeneralConfiguration.GetCurrentCultureAsync();
            (List<ALVIVODetailItem> detailItems, List<ALVIVODetailItem> behaviours) =
                await detailItemsFactory.CreateDetailItemsAsync(_currentAnomaly.State.Parameters, culture, _initialObservations,
                                                                _initialObservationsParameterId, () => OnDetailItemValueChange(), _anomalyExecution);

            DetailItems = new ObservableCollection<ALVIVODetailItem>(detailItems);
            Behaviours = new ObservableCollection<ALVIVODetailItem>(behaviours);


            // Wires the commands and initial counts into the items; runs before the list options
            // are filled.
            await RefreshDetailsItemsAsync();
            await RefreshDetailItemsTypeListAsync();
            await RefreshDetailItemsMultiSelectListOptionsAsync();
            await ValidatePointListItemsHaveOptionsAsync();

            // Only the first item with an empty Parameter is logged; the break stops the scan
            // there.
            foreach (var detailItem in DetailItems)
            {
                if (string.IsNullOrEmpty(detailItem.Parameter))
                {
                    await LoggingManager.Instance.ErrorAsync($"The {detailItem.Type} detailitem parameter value is empty.");
                    break;
                }
            }
            RefreshContextOptions();
        }

        /// <summary>
        /// Raises a single error notification when any mandatory point list has no options, however
        /// many such lists exist; optional empty lists are ignored.
        /// </summary>
        private async Task ValidatePointListItemsHaveOptionsAsync()
        {
            var pointDetailItems = DetailItems?.Where(d => d is AlvivoDetailItemPointList).Select(d => d as AlvivoDetailItemPointList);

            if (pointDetailItems.Any(d => d.Mandatory && !d.Options.Any()))
            {
                string messageKey = _isDeliveryType ? "Message_Error_ServiceFinalize_PointCornersEmpty" : "Message_Error_PickingFinalize_PointCornersEmpty";
                await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText(messageKey));
            }
        }

        protected override async Task OnViewShownAsync()
        {
            // Subscribes before the base view-shown handling, so refresh messages sent during it
            // are already received.
            SubscribeEvent<NotificationDetailItemRefreshMessage>(OnDetailItemRefreshAsync);
            await base.OnViewShownAsync();
        }

        /// <summary>
        /// Refreshes only the items of the type named in the message; Text and Bool need no refresh
        /// and types not listed are ignored.
        /// </summary>
        private async Task OnDetailItemRefreshAsync(NotificationDetailItemRefreshMessage msg)
        {
            switch (msg.Type)
            {
                case ALVIVODetailItemTypeEnum.PhotoList:
                    RefreshPhotosItems();
                    break;

                case ALVIVODetailItemTypeEnum.Proof:
                    RefreshSignatureItems();
                    break;

                case ALVIVODetailItemTypeEnum.BarcodeList:
                    RefreshBarcodeListItems();
                    break;

                case ALVIVODetailItemTypeEnum.PackageList:
                    RefreshPackageListItems();
                    break;
                case ALVIVODetailItemTypeEnum.Text:
                    break;

                case ALVIVODetailItemTypeEnum.Bool:
                    break;
            }
        }

        /// <summary>
        /// Each refresh runs only when at least one item of that type exists; nothing here is
        /// awaited, so the whole method finishes synchronously.
        /// </summary>
        private async Task RefreshDetailsItemsAsync()
        {
            if (DetailItems != null && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.PhotoList))
            {
                RefreshPhotosItems();
            }

            if (DetailItems != null && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.Proof))
            {
                RefreshSignatureItems();
            }

            if (DetailItems != null && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.PackageList))
            {
                RefreshPackageListItems();
            }

            if (DetailItems != null && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.BarcodeList))
            {
                RefreshBarcodeListItems();
            }

            if (DetailItems != null && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.MultiSelectList))
            {
                RefreshMultiSelectListItems();
            }
        }

        /// <summary>
        /// State parameters are loaded first and their result discarded, then every state parameter
        /// value whose Code equals a List item's Context becomes an option with Key as Name and
        /// Value as ValueCode; e.g. two matching values give two options.
        /// </summary>
        private async Task RefreshDetailItemsTypeListAsync()
        {
            await Mvx.IoCProvider.Resolve<IStateParametersList>().GetStateParametersAsync();
            IEnumerable<StateParameterValues> values = await Mvx.IoCProvider.Resolve<IStateParameterValuesList>().GetStateParameterValuesAsync();

            // ToList takes a snapshot before the items are changed inside the loop.
            foreach (ALVIVODetailItem item in DetailItems.Where(d => d.Type == ALVIVODetailItemTypeEnum.List).Select(d => d).ToList())
            {
                List<KeyValuePair<string, string>> sources = values.Where(a => a.Code == ((ALVIVODetailItemList)item).Context).Select(a =>
                        new KeyValuePair<string, string>(a.Name, a.ValueCode)).ToList();

                List<ALVIVODetailItemListOption> options = new List<ALVIVODetailItemListOption>();

                foreach (KeyValuePair<string, string> source in sources)
                {
                    options.Add(new ALVIVODetailItemListOption() { Key = source.Key, Value = source.Value });
                }

                ((ALVIVODetailItemList)item).Refresh(options);
                ((ALVIVODetailItemList)item).ParentViewModel = this;
            }
        }

        /// <summary>
        /// Same value source as the List items, but options are tuples of Order, Name, ValueCode
        /// and a fourth element that starts false for every option.
        /// </summary>
        private async Task RefreshDetailItemsMultiSelectListOptionsAsync()
        {
            await Mvx.IoCProvider.Resolve<IStateParametersList>().GetStateParametersAsync();
            IEnumerable<StateParameterValues> values = await Mvx.IoCProvider.Resolve<IStateParameterValuesList>().GetStateParameterValuesAsync();

            foreach (ALVIVODetailItem item in DetailItems.Where(d => d.Type == ALVIVODetailItemTypeEnum.MultiSelectList).Select(d => d).ToList())
            {
                List<StateParameterValues> sources = values.Where(a => a.Code == ((ALVIVODetailItemMultiSelectList)item).Context).Select(a => a).ToList();

                List<Tuple<int, string, string, bool>> options = new List<Tuple<int, string, string, bool>>();

                foreach (StateParameterValues source in sources)
                {
                    options.Add(new Tuple<int, string, string, bool>(source.Order, source.Name, source.ValueCode, false));
                }
                ((ALVIVODetailItemMultiSelectList)item).Options = new List<Tuple<int, string, string, bool>>(options);
            }
        }

        /// <summary>
        /// Each photo list gets the shared photo command and the current photo count from the
        /// execution strategy.
        /// </summary>
        private void RefreshPhotosItems()
        {
            foreach (ALVIVODetailItemPhotoList detailItem in from d in DetailItems where d.Type == ALVIVODetailItemTypeEnum.PhotoList select d)
            {
                detailItem.TakePhotoCommand = TakePhotoCommand;
                detailItem.Refresh(_anomalyExecution.GetPhotosCount());
            }
        }

        private void RefreshPackageListItems()
        {
            foreach (ALVIVODetailItemVolumesReceived detailItem in from d in DetailItems
                                                                where d.Type == ALVIVODetailItemTypeEnum.PackageList
                                                                select d as ALVIVODetailItemVolumesReceived)
            {
                // Completion is decided per item against its own MinVolumes.
                bool allVolumesAreRead = _anomalyExecution.AllVolumesAreRead(detailItem.MinVolumes);
                IEnumerable<string> servicesNumbers = _anomalyExecution.GetServiceNumbers();

                detailItem.ChangeVolumesCommand = ChangeVolumesCommand;
                // When all volumes are read, CompletedText is formatted with the service count,
                // e.g. 3 service numbers give 3 for the first placeholder; otherwise PendingText
                // is shown.
                detailItem.InfoText = allVolumesAreRead ? string.Format(detailItem.CompletedText, servicesNumbers?.Count()) : detailItem.PendingText;
                detailItem.Refresh();
            }
        }

        private void RefreshSignatureItems()
        {
            // For MarkServices the proof items are never given commands or a signature state here.
            if (_navigationOrigin == AnomalyOrigin.MarkServices)
            {
                return;
            }

            // Signature state is read once and shared by every proof item in the loop.
            bool hasSignature = _anomalyExecution.HasSignature();

            foreach (ALVIVODetailItemProof detailItem in from d in DetailItems where d.Type == ALVIVODetailItemTypeEnum.Proof select d)
            {
                detailItem.SignatureCommand = SignatureCommand;
                detailItem.DeleteSignatureCommand = DeleteSignatureCommand;
                detailItem.Refresh(hasSignature, _countServices);
            }
        }

        /// <summary>
        /// Only wires the click command; the options themselves come from
        /// RefreshDetailItemsMultiSelectListOptionsAsync.
        /// </summary>
        private void RefreshMultiSelectListItems()
        {
            foreach (ALVIVODetailItemMultiSelectList detailItem in from d in DetailItems where d.Type == ALVIVODetailItemTypeEnum.MultiSelectList select d)
            {
                detailItem.DetailItemClickCommand = TakeMultiSelectListValuesCommand;
            }
        }

        public void OnTakePhoto()
        {
            ALVIVODetailItem photoItem = DetailItems.First(a => a.Type == ALVIVODetailItemTypeEnum.PhotoList);
            if (photoItem != null)
            {
                // Photos are stored under a context that depends on the origin, so MarkServices
                // and other flows keep separate photo sets.
                PhotosContextEnum context = _navigationOrigin == AnomalyOrigin.MarkServices ?
                    PhotosContextEnum.MarkServicesAnomaly :
                    PhotosContextEnum.DeliveriesAnomaly;

                // Navigation is started without awaiting it, so this handler returns at once.
                NavigateAsync<PhotoFreeCaptureViewModel, PhotoFreeCaptureParameters>(new PhotoFreeCaptureParameters()
                {
                    Mode = InitializeModeEnum.Insert,
                    PhotosContext = context
                });
            }
        }

        public void OnVolumesChange()
        {
            // Service numbers come from the execution strategy at the moment of the tap, not from
            // the parameters.
            IEnumerable<string> servicesNumbers = _anomalyExecution.GetServiceNumbers();

            VolumesReceivedParameters parameters = new VolumesReceivedParameters()
            {
                IsAnomalyContext = true,
                AnomalyOrigin = _navigationOrigin,
                IsDeliveryType = _isDeliveryType,
                ServiceNumbers = servicesNumbers
            };

            ALVIVODetailItemVolumesReceived volumesReceivedDetailItem =
                DetailItems.FirstOrDefault(d => d.Type == ALVIVODetailItemTypeEnum.PackageList) as ALVIVODetailItemVolumesReceived;
            if (volumesReceivedDetailItem != null)
            {
                // Entry settings are copied from the first PackageList item, with null values
                // turned into empty strings.
                parameters.Hint = volumesReceivedDetailItem.UserEntryHint ?? "";
                parameters.Regex = volumesReceivedDetailItem.UserEntryRegex ?? "";
                parameters.Icon = volumesReceivedDetailItem.UserEntryIcon ?? "";
                parameters.Title = volumesReceivedDetailItem.Title ?? "";
            }

            NavigateAsync<VolumesReceivedViewModel, VolumesReceivedParameters>(parameters);
        }

        /// <summary>
        /// Reads the signature and stamp photo flags from the first Proof item; with no proof item
        /// both stay false.
        /// </summary>
        private void OnSignature()
        {
            // Pick up proof settings
            bool digitalSignature = false;
            bool stampPhoto = false;
            if (DetailItems.Any(a => a.Type == ALVIVODetailItemTypeEnum.Proof))
            {
                digitalSignature = ((ALVIVODetailItemProof)DetailItems.First(a => a.Type == ALVIVODetailItemTypeEnum.Proof)).Signature;
                stampPhoto = ((ALVIVODetailItemProof)DetailItems.First(a => a.Type == ALVIVODetailItemTypeEnum.Proof)).StampPhoto;
            }

            // Behaviours are applied to the execution before the signature screen opens.
            _anomalyExecution.ApplySignatureChanges(Behaviours);

            NavigateAsync<SignatureViewModel, SignatureParameters>
            (
                new SignatureParameters()
                {
                    SignatureViewNavigation = new SignatureViewModelNavigation(Mode, true, _currentAnomaly.Description, digitalSignature, stampPhoto)
                }
            );
        }

        /// <summary>
        /// Clears the signature in the execution and then refreshes all items so the proof item
        /// shows the cleared state; the refresh task is not awaited.
        /// </summary>
        private void OnDeleteSignature()
        {
            _anomalyExecution.ClearSignature();

            _ = RefreshDetailsItemsAsync();
        }

        /// <summary>
        /// Returns false at the first invalid item; an empty list returns true.
        /// </summary>
        private bool AllMandatoryItemsExecuted()
        {
            foreach (ALVIVODetailItem item in DetailItems)
            {
                if (!item.IsValid())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Item callback registered through the factory; it recomputes all contextual options
        /// without awaiting the update.
        /// </summary>
        [DependsOn(nameof(DetailItems))]
        private void OnDetailItemValueChange()
        {
            _ = UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.All);
        }

        /// <summary>
        /// Scans are ignored unless a Text item exists and its Barcodes text is not empty; that
        /// text is split on '§' into the accepted codes.
        /// </summary>
        protected override async Task ProcessBarcodeReaderResultAsync(string barcodeText, SymbologyEnum symbology)
        {
            if (DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.Text))
            {
                if (_barcodeManagerSelector == null)
                {
                    _barcodeManagerSelector = new BarcodeManagerSelector();
                }
                List<string> detailItemtextBarcodes = new List<string>();
                ALVIVODetailItemText tempDetailItemextBarcodes = (ALVIVODetailItemText)DetailItems.First(d => d.Type == ALVIVODetailItemTypeEnum.Text);
                if (!string.IsNullOrEmpty(tempDetailItemextBarcodes.Barcodes))
                {
                    detailItemtextBarcodes.AddRange(tempDetailItemextBarcodes.Barcodes.Split('§').ToList());

                    string barcode = string.Empty;

                    // The selector result is published to the items even when empty, and an empty
                    // result also queues a delayed invalid-barcode dialog.
                    barcode = _barcodeManagerSelector.ProcessBarcode(detailItemtextBarcodes, barcodeText);
                    await NotificationManager.PublishAsync(new NotificationDetailItemBarcodeReceivedMessage(this, barcode));

                    if (string.IsNullOrEmpty(barcode))
                    {
                        string message = TextSource.GetText("Message_Info_InvalidBarcode");
                        await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, message, NotificationModeEnum.Dialog));
                    }
                }

            }
        }


        /// <summary>
        /// InvalidData shows the message, OkDataProcessed returns to main with a success toast
        /// before the base handling, missing photos get their own handler, and any other result
        /// does nothing.
        /// </summary>
        protected override async Task OnSubmitResultAsync(NotificationSubmitMessage submitMessage)
        {
            switch (submitMessage.Result)
            {
                case SubmitResultEnum.InvalidData:
                    await this.PublishErrorNotificationAsync(submitMessage.Message);
                    break;

                case SubmitResultEnum.OkDataProcessed:
                    OnGoToMain();
                    await NotificationManager.PublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_OperationCompleted"),
                                                                                    NotificationModeEnum.Toast, NotificationSeverityEnum.Success));
                    await base.OnSubmitResultAsync(submitMessage);
                    break;

                case SubmitResultEnum.ErrorMissingPhotoFiles:
                    await OnSubmiteErrorMissingFilesAsync(TextSource.GetText("FinishExecutionResultEnum_ErrorMissingPhotoFiles"));
                    break;
            }

        }

        /// <summary>
        /// Builds an IssueSave from the shared current execution, registers it on the chosen
        /// service and then navigates according to the result and the behaviours.
        /// </summary>
        private async Task SubmitIssueAsync()
        {
            CurrentExecution currentExecution = CurrentExecution.Instance;
            AllServices allServices = await AllServices.Instance;

            // The issue code is empty when the anomaly state has no G3Code.
            string issueCode = !string.IsNullOrEmpty(_currentAnomaly.State.G3Code) ? _currentAnomaly.State.G3Code : "";

            // The issue is stamped with the current time, the current and previous GPS info and
            // the logged user.
            ServiceIssue serviceIssue = new ServiceIssue()
            {
                Date = DateTimeExtensions.GetCurrentDateTime(DateTime.Now),
                FollowingLocation = GpsManager.CurrentInfo,
                IssueCode = issueCode,
                MessengerID = LoggedUser.User.UserID,
                PreviousLocation = GpsManager.PreviousInfo
            };

            if (Behaviours.Any(b => b.Type == ALVIVODetailItemTypeEnum.Behaviour))
            {
                // This casts every behaviour to ALVIVODetailItemBehaviour, so it relies on
                // Behaviours holding only that type.
                if (Behaviours.Any(b => ((ALVIVODetailItemBehaviour)b).Function == "ShowTextOnSignatureScreen"))
                {
                    // A ShowTextOnSignatureScreen behaviour marks the execution late and formats
                    // its Text with the current time as the first placeholder.
                    currentExecution.Execution.OperationLate = true;
                    currentExecution.Execution.Date = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
                    currentExecution.Execution.ServiceLateInfo = string.Format(((ALVIVODetailItemBehaviour)Behaviours.First(
                        b => ((ALVIVODetailItemBehaviour)b).Function == "ShowTextOnSignatureScreen")).Text,
                        DateTimeExtensions.GetCurrentDateTime(DateTime.Now));
                }
            }

            // The photo list gets every anomaly photo, then the associated detail photo of each
            // service execution that has one.
            foreach (PhotoInfo photoInfo in currentExecution.Execution.AnomalyPhotos)
            {
                serviceIssue.PhotoList.Add(photoInfo);
            }

            foreach (KeyValuePair<string, ServiceExecution> executionPair in currentExecution.Execution.ServicesExecution)
            {
                if (executionPair.Value.HasAssociatedDetailPhoto)
                {
                    serviceIssue.PhotoList.Add(executionPair.Value.AssociatedDetailPhoto);
                }
            }

            // MarkServices takes the volume ids of every service execution keyed by service
            // number; other origins use the generic issue volumes map as it stands.
            Dictionary<string, List<int>> issueVolumes =
                _navigationOrigin == AnomalyOrigin.MarkServices ?
                currentExecution.Execution.ServicesExecution.ToDictionary(execution => execution.Key, execution => execution.Value.GetVolumeIds()) :
                currentExecution.Execution.GenericIssueVolumes;

            List<IssueSaveServiceInfo> issueServices = new List<IssueSaveServiceInfo>();
            foreach (KeyValuePair<string, List<int>> issueVolume in issueVolumes)
            {
                issueServices.Add(new IssueSaveServiceInfo()
                {
                    PickType = currentExecution.Execution.GenericIssuePickTypes[issueVolume.Key],
                    ServiceNumber = issueVolume.Key,
                    Volumes = issueVolume.Value
                });
            }


            IssueSave saveAnomalyInformation = new IssueSave
            {
                Issue = serviceIssue,
                Code = issueCode,
                Services = issueServices
            };

            if (DetailItems.Any(a => a.Type == ALVIVODetailItemTypeEnum.PointList))
            {
                // Root code and type come from the selected option of the first PointList item, so
                // that item needs a selected option at this point.
                saveAnomalyInformation.PointCodeOperation = ((AlvivoDetailItemPointList)DetailItems.First(a => a.Type == ALVIVODetailItemTypeEnum.PointList)).SelectedOption.RootCode;
                saveAnomalyInformation.PointTypeOperation = ((AlvivoDetailItemPointList)DetailItems.First(a => a.Type == ALVIVODetailItemTypeEnum.PointList)).SelectedOption.RootType;
            }

            ALVIVODetailItemProof detailItemPRoof = DetailItems.FirstOrDefault(d => d.Type == ALVIVODetailItemTypeEnum.Proof) as ALVIVODetailItemProof;
            // HasProof is true whenever a Proof item exists, whether or not a signature was taken.
            saveAnomalyInformation.HasProof = detailItemPRoof != null;

            ServiceEntity currentService;
            // MarkServices and CourierService register against the parent service; other origins
            // use the generic issue current service.
            if (_navigationOrigin == AnomalyOrigin.MarkServices || _navigationOrigin == AnomalyOrigin.CourierService)
            {
                currentService = await allServices.GetServiceAsync(currentExecution.Execution.ParentServiceNumber);
            }
            else
            {
                currentService = await allServices.GetServiceAsync(currentExecution.Execution.GenericIssueCurrentServiceNumber);
            }

            Dictionary<string, AnomalyItemOutput> detailItemsValues = GetDetailItemsValues();

            // Volume kind is the Parameter of the first PackageList item, or empty when there is
            // none.
            string volumeKind = DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.PackageList) ?
                                DetailItems.First(d => d.Type == ALVIVODetailItemTypeEnum.PackageList).Parameter : "";

            FinishExecutionResultEnum result = await currentService.RegisterIssueAsync(saveAnomalyInformation, detailItemsValues, volumeKind, _volumeId);

            // Missing photo files are checked first; otherwise a KeepSelected behaviour wins over
            // the normal success handling.
            if (result == FinishExecutionResultEnum.ErrorMissingPhotoFiles)
            {
                await OnSubmiteErrorMissingFilesAsync(TextSource.GetText("FinishExecutionResultEnum_ErrorMissingPhotoFiles"));
            }
            else if (Behaviours.Any(b => b.Type == ALVIVODetailItemTypeEnum.Behaviour) &&
                     ((ALVIVODetailItemBehaviour)Behaviours.First(b => b.Type == ALVIVODetailItemTypeEnum.Behaviour)).Function == "KeepSelected")
            {
                // e.g. "A|B" becomes a map from A and B to empty strings before serialising; a
                // duplicate service number would make ToDictionary throw.
                List<string> servicesIds = _serviceNumbers.Split('|').ToList();
                string jsonServicesId = JsonConverter.SerializeObject(servicesIds.ToDictionary(s => s, s => string.Empty));

                // Resets the navigation stack and reopens the service detail with the same
                // services selected, using the behaviour's entry and exit messages.
                await NavigateAsync<ServicesDetailViewModel, ServicesDetailParameters>(new ServicesDetailParameters()
                {
                    Mode = InitializeModeEnum.Insert,
                    JsonServicesId = jsonServicesId,
                    ServicePickType = ServicePickTypeEnum.ConfirmationCollection,
                    LastSelectedServiceId = _serviceNumber,
                    BarcodeReadType = BarcodeReadType,
                    IsOnline = false,
                    NavigateFromMain = true,
                    AnomalyKeepSelectedServices = true,
                    AnomalyKeepSelectedServicesEntryMessage = ((ALVIVODetailItemBehaviour)Behaviours.First(b => b.Type == ALVIVODetailItemTypeEnum.Behaviour)).ToastMessage,
                    AnomalyKeepSelectedServicesExitMessage = ((ALVIVODetailItemBehaviour)Behaviours.First(b => b.Type == ALVIVODetailItemTypeEnum.Behaviour)).ExitMessage
                },
                NavigationStackModeEnum.Reset
                );
            }
            else
            {
                if (result == FinishExecutionResultEnum.OkDataProcessed)
                {
                    if (_navigationOrigin == AnomalyOrigin.CourierService)
                    {
                        // In the courier flow the volume is marked as cancelled due to incident on
                        // the first service execution before the parcel is cancelled remotely.
                        CurrentExecution.Instance.Execution.ServicesExecution.First().Value.SetVolumeDepositState(Convert.ToInt32(_volumeId), VolumeDepositStateEnum.CancelDueToIncident);
                        await CancelParcelAsync();
                    }

                    // Courier flows that still have volumes to deposit go on to the affected
                    // volumes screen; everything else returns to main with a success toast.
                    if (currentExecution.Execution.ServicesExecution.VolumesToDepositExist() && _navigationOrigin == AnomalyOrigin.CourierService)
                    {
                        await NavigateAsync<AffectedVolumesViewModel, AffectedVolumesParameters>(new AffectedVolumesParameters()
                        {
                            TrackingNumber = CurrentExecution.Instance.Execution.ServicesExecution.First().Value.ServiceNumber,
                            LabelCode = _labelCode,
                            PhoneNumber = _phoneNumber,
                            Notes = _notes,
                            PickType = _pickType,
                            SubTitle = _courierSubTitle
                        });
                    }
                    else
                    {
                        OnGoToMain();

                        await NotificationManager.PublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_OperationCompleted"),
                            NotificationModeEnum.Toast, NotificationSeverityEnum.Success));
                    }
                }
                else
                {
                    // Any result other than success or missing photos cancels the whole current
                    // execution.
                    await currentExecution.CancelExecutionAsync();
                }
            }
        }

        /// <summary>
        /// Runs the courier cancel inside DoWorkAsync with a busy message, then either records the
        /// cancel operation or hands the failed response to the courier error handling.
        /// </summary>
        private async Task CancelParcelAsync()
        {
            CourierServiceResponse cancelResponse = null;

            // The execution is captured before the call so the operation and the error handling
            // both use the same first service execution.
            ServiceExecution execution = CurrentExecution.Instance.Execution.ServicesExecution.Values.First();

            await DoWorkAsync(async () =>
            {
                ICourierService courierService = CourierService;
                CourierConfiguration courierConfiguration = await GetCourierConfigurationAsync();
                cancelResponse = await courierService.CancelParcelAsync(courierConfiguration, _serviceNumberWithBarcodeId, new CancellationToken());
            }, TextSource.GetText("Message_Busy_Loading"));

            if (cancelResponse.Status == ResponseStatusEnum.Successful)
            {
                // The operation uses the stored label, phone, notes and pick type, the box number
                // converted to int, and the cancel endpoint and other-incident action constants.
                await CreateAndSendServiceCitiboxMobileOperationAsync(execution, _serviceNumberWithBarcodeId, _labelCode, _phoneNumber,
                    Convert.ToInt32(CurrentExecution.Instance.CitiboxBoxNumber),
                    _notes, _pickType, true, "", false, "",
                    Constants.CITIBOX_SERVICE_ACTION_OTHER_INCIDENT, Constants.CITIBOX_SERVICE_ENDPOINT_CANCEL, true);
            }
            else
            {
                await ProcessCourierServiceErrorAsync(execution, cancelResponse, "");
            }
        }

        /// <summary>
        /// Only visible items contribute; null outputs are skipped, and a later output with the
        /// same ParameterName replaces an earlier one.
        /// </summary>
        private Dictionary<string, AnomalyItemOutput> GetDetailItemsValues()
        {
            Dictionary<string, AnomalyItemOutput> result = new Dictionary<string, AnomalyItemOutput>();

            foreach (ALVIVODetailItem detailItem in DetailItems)
            {
                if (detailItem.Visible)
                {
                    IEnumerable<AnomalyItemOutput> outputs = detailItem.GetOutput();
                    if (outputs != null)
                    {
                        foreach (AnomalyItemOutput output in outputs)
                        {
                            result[output.ParameterName] = output;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Stores the given list and points it back to this view model so it can reach the view
        /// model again.
        /// </summary>
        public void LoadDetailItemnListOptions(ALVIVODetailItemList detailitemList)
        {
            DetailItemList = detailitemList;
            DetailItemList.ParentViewModel = this;
        }

        /// <summary>
        /// Opens the barcode list screen with the first BarcodeList item's settings and awaits the
        /// returned list; a null result leaves the item unchanged.
        /// </summary>
        public async void OnTakeBarcodes()
        {
            if (DetailItems != null && DetailItems.Any(d => d.Type == ALVIVODetailItemTypeEnum.BarcodeList))
            {

                AnomalyBarcodeListParameters parameters = new AnomalyBarcodeListParameters();

                ALVIVODetailItemBarcodeList barcodeListDetilItem = (ALVIVODetailItemBarcodeList)DetailItems.Where(d => d.Type == ALVIVODetailItemTypeEnum.BarcodeList).Select(d => d).First();

                parameters.Icon = barcodeListDetilItem.Icon;
                parameters.Title = barcodeListDetilItem.Title;
                parameters.TotalBarcodes = barcodeListDetilItem.TotalBarcodes;
                parameters.UserEntryHint = barcodeListDetilItem.UserEntryHint;
                parameters.UserEntryRegex = barcodeListDetilItem.UserEntryRegex;
                parameters.Barcodes = barcodeListDetilItem.BarcodesValues;
                parameters.UserEntryIcon = barcodeListDetilItem.UserEntryIcon;
                parameters.BarcodesTypes = barcodeListDetilItem.BarcodesTypes;

                List<AnomalyBarcodes> listAnomalyBarcodes = await NavigationService.Navigate<AnomalyBarcodeListViewModel, AnomalyBarcodeListParameters, List<AnomalyBarcodes>>(parameters).ConfigureAwait(true);

                if (listAnomalyBarcodes != null)
                {
                    barcodeListDetilItem.BarcodesValues = listAnomalyBarcodes;
                    // On a result the item keeps the new barcodes and shows their count.
                    barcodeListDetilItem.Refresh(listAnomalyBarcodes.Count());
                }
            }
        }


        /// <summary>
        /// Awaits the multi-select screen with the item's current options and selections; a null
        /// result leaves the item unchanged, otherwise the item refreshes with the returned tuples.
        /// </summary>
        public async void OnTakeMultiSelectListValues(ALVIVODetailItemMultiSelectList detailItemMultiSelectList)
        {
            List<Tuple<int, string, string, bool>> result =
                await NavigationService.Navigate<MultiSelectListViewModel, MultiSelectListParameters, List<Tuple<int, string, string, bool>>>(
                    new MultiSelectListParameters
                    {
                        Title = detailItemMultiSelectList.Title,
                        SearchBarHint = detailItemMultiSelectList.SearchBarHint,
                        SubTitle = detailItemMultiSelectList.Subtitle,
                        ParameterId = detailItemMultiSelectList.Id,
                        Context = detailItemMultiSelectList.Context,
                        Options = detailItemMultiSelectList.Options,
                        SelectedOptions = detailItemMultiSelectList.SelectedOptions
                    }
                ).ConfigureAwait(true);

            if (result != null)
            {
                detailItemMultiSelectList.Refresh(result);
            }
        }

        /// <summary>
        /// Each barcode list item gets the shared command and the count from the parameters.
        /// </summary>
        public void RefreshBarcodeListItems()
        {
            foreach (ALVIVODetailItemBarcodeList detailItem in from d in DetailItems where d.Type == ALVIVODetailItemTypeEnum.BarcodeList select d)
            {
                detailItem.TakeBarcodesCommand = TakeBarcodesCommand;
                detailItem.Refresh(_countBarcodes);
            }
        }
        /// <summary>
        /// Public entry point that recomputes all contextual options without awaiting the update.
        /// </summary>
        public void RefreshContextOptions()
        {
            _ = UpdateAvailableContextualOptionsAsync(ContextualMenuTypeEnum.All);
        }
    }

}
