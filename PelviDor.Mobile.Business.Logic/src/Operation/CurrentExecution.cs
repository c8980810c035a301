/*
 * Keeps one shared in-progress execution: the set of services worked on together, with their
 * amounts, volumes, point corners, signature options, photos and mobile payment state.
 * BeginExecutionAsync creates a fresh OperationExecution and subscribes to the "allservices"
 * channel. AddServiceExecutionAsync adds services one by one and recomputes the fields they share.
 * FinishExecutionAsync finalizes each service, queues upload operations and tears the state down.
 * SerializeAsync writes the execution as JSON to a file, and ReloadAsync reads it back and
 * reattaches each ServiceEntity by number. A single SemaphoreSlim serializes the methods that read
 * or rewrite the services dictionary, and ClearExecutionAsync is the common teardown path.
 */
using PelviDor.Mobile.Business.Entities;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Plugins.Courier;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using MvvmCross.Localization;
using Newtonsoft.Json;
using Plugin.NormalizerGeocoder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class CurrentExecution
    {
        #region Private members
        // Variables used for bookkeping in service changes.
        private SubscriptionToken _allServicesChangedToken;

        private IBarcodeReader _barcodeReader;
        private IBluetoothManager _bluetoothManager;
        private ILoggedUser _loggedUser;
        private INotificationService _notificationService;
        private IDevice _device;
        private Store _localStore;
        private IMobilePaymentRemoteStore _mobilePaymentRemoteStore;
        /// <summary>
        /// Static, so the resolved route planner is shared by every CurrentExecution object and
        /// outlives ClearExecutionAsync; the instance dependencies below are cached per object
        /// instead.
        /// </summary>
        private static IRoutePlannerService _routePlanner;
        private IPointCornerStatesList _pointCornerStatesList;
        private IGeneralConfiguration _generalConfiguration;
        private IAsyncLoadableFactory<IUsualExpressionsManager> _usualExpressionsFactory;
        private IAsyncLoadableFactory<IPathManager> _pathManagerFactory;
        private IAsyncLoadableFactory<IParametersManager> _parametersManagerFactory;
        private IAsyncLoadableFactory<ICredentialsList> _credentialsListFactory;
        private IAsyncLoadableFactory<IProfileParametersList> _profileParametersListFactory;
        private IAsyncLoadableFactory<IServiceReturnTypes> _serviceReturnTypesListFactory;
        private IAsyncLoadableFactory<IReceiverTypes> _receiverTypesFactory;
        private IAsyncLoadableFactory<IAllServiceLocalChanges> _servicesLocalChangesFactory;
        private IServiceBitFieldsManager _serviceBitFieldsManager;
        /// <summary>
        /// The execution every member reads and writes. BeginExecutionAsync and DeserializeAsync
        /// replace it, and the PaymentInfo getter creates an empty one when it is null.
        /// ClearExecutionAsync empties its collections but keeps the object, so after a cancel it
        /// is usually non-null while ExecutionActive is false.
        /// </summary>
        private OperationExecution _execution;

        /// <summary>
        /// Each accessor in this region resolves its service from the MvvmCross IoC container on
        /// first use and keeps it in the matching field, so later reads reuse that instance.
        /// </summary>
        protected IBarcodeReader BarcodeReader
        {
            get
            {
                return _barcodeReader ?? (_barcodeReader = Mvx.IoCProvider.Resolve<IBarcodeReader>());
            }
        }

        protected IBluetoothManager BluetoothManager
        {
            get
            {
                return _bluetoothManager ?? (_bluetoothManager = Mvx.IoCProvider.Resolve<IBluetoothManager>());
            }
        }

        protected ILoggedUser LoggedUser
        {
            get
            {
                return _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());
            }
        }

        /// <summary>
        /// Unlike most neighbouring accessors, this one and StorageManager resolve from the
        /// container on every read, because they have no backing field.
        /// </summary>
        protected ITextLanguageBinder TextSource
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        protected IStorageManager StorageManager
        {
            get
            {
                return Mvx.IoCProvider.Resolve<IStorageManager>();
            }
        }

        protected INotificationService NotificationService
        {
            get
            {
                return _notificationService ?? (_notificationService = Mvx.IoCProvider.Resolve<INotificationService>());
            }
        }

        protected IDevice Device
        {
            get
            {
                return _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());
            }
        }

        protected Store LocalStore
        {
            get
            {
                return _localStore ?? (_localStore = Mvx.IoCProvider.Resolve<Store>());
            }
        }

        protected IMobilePaymentRemoteStore MobilePaymentRemoteStore
        {
            get
            {
                return _mobilePaymentRemoteStore ?? (_mobilePaymentRemoteStore = Mvx.IoCProvider.Resolve<IMobilePaymentRemoteStore>());
            }
        }

        protected static IRoutePlannerService RoutePlanner
        {
            get
            {
                return _routePlanner ?? (_routePlanner = Mvx.IoCProvider.Resolve<IRoutePlannerService>());
            }
        }

        protected IPointCornerStatesList PointCornerStatesList
        {
            get
            {
                return _pointCornerStatesList ?? (_pointCornerStatesList = Mvx.IoCProvider.Resolve<IPointCornerStatesList>());
            }
        }

        protected IGeneralConfiguration GeneralConfiguration
        {
            get
            {
                return _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>());
            }
        }

        protected IAsyncLoadableFactory<IUsualExpressionsManager> UsualExpressionsFactory
        {
            get
            {
                return _usualExpressionsFactory ?? (_usualExpressionsFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IUsualExpressionsManager>>());
            }
        }

        protected IAsyncLoadableFactory<IPathManager> PathManagerFactory
        {
            get
            {
                return _pathManagerFactory ?? (_pathManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IPathManager>>());
            }
        }

        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory
        {
            get
            {
                return _parametersManagerFactory ?? (_parametersManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>());
            }
        }

        protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory
        {
            get
            {
                return _credentialsListFactory ?? (_credentialsListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<ICredentialsList>>());
            }
        }

        protected IAsyncLoadableFactory<IProfileParametersList> ProfileParametersListFactory
        {
            get
            {
                return _profileParametersListFactory ?? (_profileParametersListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>());
            }
        }

        protected IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesListFactory
        {
            get
            {
                return _serviceReturnTypesListFactory ?? (_serviceReturnTypesListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IServiceReturnTypes>>());
            }
        }

        protected IAsyncLoadableFactory<IReceiverTypes> ReceiverTypesFactory
        {
            get
            {
                return _receiverTypesFactory ?? (_receiverTypesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IReceiverTypes>>());
            }
        }

        protected IAsyncLoadableFactory<IAllServiceLocalChanges> ServicesLocalChangesFactory
        {
            get
            {
                return _servicesLocalChangesFactory ?? (_servicesLocalChangesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllServiceLocalChanges>>());
            }
        }

        protected IServiceBitFieldsManager ServiceBitFieldsManager
        {
            get
            {
                return _serviceBitFieldsManager ?? (_serviceBitFieldsManager = Mvx.IoCProvider.Resolve<IServiceBitFieldsManager>());
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Built by AssistantLogic.GetInstanceAsync when a service becomes parent in
        /// FillOperationExecutionInfoAsync, or from saved instructions in ReloadAsync.
        /// SerializeAsync and SetInstructionsSelectionAsync dereference it, so they need one of
        /// those paths to have run first.
        /// </summary>
        public AssistantLogic Assistant
        {
            get;
            private set;
        }

        public OperationExecution Execution
        {
            get
            {
                return _execution;
            }
        }

        /// <summary>
        /// True from BeginExecutionAsync or a successful deserialize until ClearExecutionAsync.
        /// SerializeAsync skips saving while it is false, ReloadAsync returns AlreadyLoaded while
        /// it is true, and the collection-change handler ignores messages while it is false.
        /// </summary>
        public bool ExecutionActive
        {
            get;
            set;
        }

        /// <summary>
        /// Set only at the end of ReloadAsync. It is true when the reload produced Pending,
        /// PendingConfirmedServices or PendingPartialCourierDeposit, and BeginExecutionAsync resets
        /// it to false.
        /// </summary>
        public bool ExecutionWasReloaded
        {
            get;
            private set;
        }

        /// <summary>
        /// Looks up one service execution by its key in the services dictionary. An unknown number
        /// raises ArgumentOutOfRangeException instead of the dictionary's KeyNotFoundException.
        /// </summary>
        public ServiceExecution this[string serviceNumber]
        {
            get
            {
                if (!_execution.ServicesExecution.ContainsKey(serviceNumber))
                {
                    throw new ArgumentOutOfRangeException("There is no service with the number " + serviceNumber);
                }
                return _execution.ServicesExecution[serviceNumber];
            }
        }

        public string ServicesNumbers
        {
            get
            {
                // Used only in log traces. Each key is followed by a space, so services "A1" and
                // "B2" give "A1 B2 " with a trailing space, and a missing execution gives "".
                StringBuilder servicesNumbers = new StringBuilder("");
                if (_execution != null && _execution.ServicesExecution != null)
                {
                    foreach (KeyValuePair<string, ServiceExecution> item in _execution.ServicesExecution)
                    {
                        servicesNumbers.Append(item.Key);
                        servicesNumbers.Append(" ");
                    }
                }
                return servicesNumbers.ToString();
            }
        }

        public bool FirstExecution
        {
            get;
            set;
        }

        public bool HasDigitizableDocuments
        {
            get
            {
                if (Execution == null)
                {
                    return false;
                }

                // Returns true when DocumentCaptures is assigned and has at least one element.
                return Execution.DocumentCaptures != null && Execution.DocumentCaptures.Count() > 0;
            }
        }

        public bool CanResetParentServiceInfo
        {
            get
            {
                // An empty or missing execution answers false, and a single service answers true.
                // With several services, the answer is true if the parent number is not among the
                // keys or if the parent's service is non-documented. For example, two services
                // whose parent is documented give false.
                if (_execution == null || _execution.ServicesExecution == null || _execution.ServicesExecution.Count == 0)
                {
                    return false;
                }

                if (_execution.ServicesExecution.Count == 1)
                {
                    return true;
                }

                ServiceExecution parentExecution = null;
                return !_execution.ServicesExecution.TryGetValue(_execution.ParentServiceNumber, out parentExecution) || parentExecution.Parent.IsNonDocumented();
            }
        }

        public string CitiboxBoxNumber
        {
            get;
            set;
        }

        public string CitiboxDepositedVolume
        {
            get;
            set;
        }

        public IEnumerable<SignatureCaptureTypeEnum> SignatureTypesNotAllowed
        {
            get;
            private set;
        }
        #endregion

        #region MyMoid Properties
        public bool MustRecoverPreviousPaymentInfo
        {
            get
            {
                // A payment counts as started whenever PaymentInfo exists and its state is
                // anything other than None or Canceled, for example Pending or Completed.
                // BeginExecutionAsync reads this to carry the payment and the services into the
                // new execution.
                return _execution != null && _execution.PaymentInfo != null &&
                    _execution.PaymentInfo.State != MobilePaymentStateEnum.None &&
                    _execution.PaymentInfo.State != MobilePaymentStateEnum.Canceled;
            }
        }
        #endregion

        #region Public Methods
        public async Task AddServiceExecutionAsync(string serviceNumber, ServicePickTypeEnum pickType, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> pointCorners, IEnumerable<string> barcodes = null, bool confirmServiceContext = false)
        {
            AllServices actualAllServices = await AllServices.Instance;
            ServiceEntity service = actualAllServices.GetService(serviceNumber);
            // Resolves the ServiceEntity by number from the AllServices singleton and continues in
            // the overload below, which takes the execution lock.
            await AddServiceExecutionAsync(service, pickType, pointCornerStates, pointCorners, barcodes, confirmServiceContext);
        }

        // serviceNumber, pickType fields are mandatory
        // volumes size can be 0 when the service might have na volumen and the idea here is confirm number of volume as we do on
        // CitiboxVolumes page assigning volume number to this service execution
        public async Task AddServiceExecutionAsync(ServiceEntity service, ServicePickTypeEnum pickType, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> allPointCorners, IEnumerable<string> barcodes = null, bool confirmServiceContext = false)
        {
            try
            {
                // The lock is held for the whole add. That stops the collection-change handler and
                // SerializeAsync from seeing a half-filled entry.
                await _executionSemaphore.WaitAsync();
                // A service is added only once. Repeating the call for an existing number skips
                // all the filling below and only updates its PickType after this block.
                if (!_execution.ServicesExecution.ContainsKey(service.Number))
                {
                    ServiceExecution serviceExecution = new ServiceExecution
                    {
                        ServiceNumber = service.Number,
                        PickType = pickType
                    };

                    // The entry must be in the dictionary before the fill steps run.
                    // FillServiceExecutionInfo returns false without doing anything when the key
                    // is missing. CanBeSetAsParentService counts this entry, so the first service
                    // added sees a count of 1. The offer flags are computed over all entries,
                    // including this one.
                    _execution.ServicesExecution.Add(service.Number, serviceExecution);

                    // The returned amounts-changed flag is not used when a service is first added.
                    // The collection-change handler is the caller that acts on it.
                    await FillServiceExecutionInfo(service, barcodes, confirmServiceContext);
                    await FillOperationExecutionInfoAsync(service, pointCornerStates, allPointCorners);
                    if (Assistant != null)
                    {
                        // Refreshes the assistant's instructions with the new processed-volume
                        // total, summed over every service in the execution.
                        Assistant.UpdateInstructions(GetProcessedVolumesCount());
                    }
                    // Recomputes the signature types that are not allowed from every service now
                    // in the execution. AvailableSignatureTypesAsync later subtracts these.
                    await LoadSignatureTypesNotAllowedAsync();
                }

                // This must be executed even when service already exists
                _execution.ServicesExecution[service.Number].PickType = pickType;
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        /// <summary>
        /// Copies fields from the ServiceEntity into its existing ServiceExecution and reports
        /// whether any amount-related value differs from what was stored. Reimbursement,
        /// reimbursement type, volumes, must-pay-shipment, shipping cost selectable, shipping cost
        /// reference and commition type are compared. For example, a reimbursement stored as 10
        /// that arrives as 12 returns true. The collection-change handler uses that as its
        /// confirmServiceContext.
        /// </summary>
        private async Task<bool> FillServiceExecutionInfo(ServiceEntity service, IEnumerable<string> barcodes = null, bool confirmServiceContext = false)
        {
            if (!_execution.ServicesExecution.ContainsKey(service.Number))
            {
                return false;
            }
            var serviceExecution = _execution.ServicesExecution[service.Number];

            // Fill barcodes to the current associated service
            serviceExecution.Barcodes = barcodes?.ToList() ?? serviceExecution.Barcodes;
            // Add ServiceEntity. WARNING: this is not serialized
            serviceExecution.Parent = service;

            serviceExecution.ServiceType = service.ServiceType;

            bool amountsChanged = false;

            // Reimbursement amount
            var newReembursement = service.GetReembursement();
            amountsChanged = amountsChanged || serviceExecution.Reembursement != newReembursement;
            serviceExecution.Reembursement = newReembursement;
            serviceExecution.ReembursementAbs = service.GetReembursementAbs();

            // Reimbursement type
            amountsChanged = amountsChanged || serviceExecution.ReembursementType != service.ReimbursementType;
            serviceExecution.ReembursementType = service.ReimbursementType;

            // Volume and volumes management
            serviceExecution.VolumeManagement = await service.GetVolumesManagement();
            // Volumes are rebuilt while the payment is not Completed. After a completed payment
            // they are rebuilt only if one of the amount fields compared above has changed, so a
            // paid execution keeps its volumes unless the service itself changed.
            if (CanAlterExecutionAmounts || (!CanAlterExecutionAmounts && amountsChanged))
            {
                // The volume fill can also flag a change, and it is OR-ed in so a volume-only
                // difference still counts.
                amountsChanged |= await serviceExecution.FillInitialVolumes(service, LoggedUser, barcodes, confirmServiceContext);
            }

            // Must pay shipment cost
            amountsChanged = amountsChanged || serviceExecution.MustPayShipment != service.MustPayShipment;
            serviceExecution.MustPayShipment = service.MustPayShipment;

            // Shipping cost
            bool scSelectable = service.MustSelectShippingCost() && service.ServiceAmount > 0;
            amountsChanged = amountsChanged || serviceExecution.ShippingCostSelectable != scSelectable;
            serviceExecution.ShippingCostSelectable = scSelectable;

            amountsChanged = amountsChanged || serviceExecution.ShippingCostReference != service.ServiceAmount;
            serviceExecution.ShippingCostReference = service.ServiceAmount;

            // Commition type
            amountsChanged = amountsChanged || serviceExecution.CommitionType != service.CommitionType;
            serviceExecution.CommitionType = service.CommitionType;

            // Shipping cost paid. This is different from the Must pay shipping cost
            // The method for determining this has been changed due to a new rule that establishes
            // that shipping cost paid in private houses now depends on commition type: no shipping cost if
            // commition type is prepaid
            serviceExecution.ShippingCostPaid = service.MustPayShipment;

            // Default customer fiscal id is the the one retrieved from service document
            serviceExecution.CustomerFiscalID = service.CustomerFiscalID ?? "";
            serviceExecution.MustAskClientIdInValorization = service.MustAskClientIdInValorization();
            serviceExecution.MustPickReturn = service.MustPickReturn ?? "";

            // Return service filled with information
            serviceExecution.ReturnServiceNumber = string.IsNullOrEmpty(service.RelatedPickingSrvNr) ? "" : service.RelatedPickingSrvNr;

            // Cleared on every fill, so a refresh from the handler also resets the return-picked
            // mark.
            serviceExecution.ReturnPicked = false;

            serviceExecution.MustFillDni = await service.MustFillDNIInSignature();
            serviceExecution.MustSelectSignerType = await service.MustSelectSignerType();

            return amountsChanged;
        }

        private async Task FillOperationExecutionInfoAsync(ServiceEntity service, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> allPointCorners)
        {
            // Only a service that qualifies as parent resets the acknowledgement names, rebuilds
            // Assistant and the document capture definitions, and starts an empty document photo
            // list. ParentServiceNumber itself is not changed here.
            if (CanBeSetAsParentService(service))
            {
                _execution.SignatureAcknowledgedBy = new List<string>();
                _execution.PhotoAcknowledgedBy = service.GetPhotoSignerName();
                _execution.MailBoxAcknowledgedBy = service.GetMailSignerName();
                _execution.NoSignatureAcknowledgedBy = service.GetNoSignatureSignerName();
                _execution.CitiboxAcknowledgedBy = service.GetCitiboxSignerName();

                Assistant = await AssistantLogic.GetInstanceAsync(service.Number, this);

                _execution.DocumentCaptures = await service.GetAssistantCaptureDefinitionsAsync(Assistant);
                _execution.DocumentPhotos = new List<CapturePhoto>();
            }

            // Point corners are recomputed on each add because which list applies depends on the
            // parent's delivery type and on whether the execution is partial.
            await FillOperationExecutionPointCornerPropertiesAsync(_execution, service, pointCornerStates, allPointCorners);

            // Add signature name
            _execution.SignatureAcknowledgedBy = _execution.SignatureAcknowledgedBy.Concat(service.GetSignatureSignerName().Except(_execution.SignatureAcknowledgedBy ?? new List<string>())).ToList();
            // Overwritten on each add, so the value comes from the service added most recently.
            _execution.SignatureMaxSize = service.GetSignerNameMaxSize();

            // Calculate AllowOffers
            if (Execution.ServicesExecution.Count == 1)
            {
                // With one service, offers follow that service's CanRejectOffers().
                _execution.AllowOffers = Execution.ServicesExecution.First().Value.Parent.CanRejectOffers();
            }
            else
            {
                // With several services, offers are allowed only when every subscriber number
                // matches after Trim and ToLower. For example, " ab " and "AB" both become "ab",
                // the distinct count is 1, and the result is true.
                _execution.AllowOffers = Execution.ServicesExecution.Select(s => s.Value.Parent.SubscriberNumber?.Trim()?.ToLower()).Distinct().Count() == 1;
            }

            // Calculate DoNotWantOffers
            _execution.DoNotWantOffers = Execution.ServicesExecution.Any(a => a.Value.Parent.DoNotWantOffers == true);
        }

        /// <summary>
        /// Uses the parent service from AllServices when one is found, and otherwise the service
        /// passed in. Delivery type and partial state decide which point corners apply, sorted by
        /// Order. SelectedPointCorner is then reset to the default, so any earlier selection is
        /// replaced each time this runs, including from SetAmountsAsync. Every call shown passes
        /// _execution as execution.
        /// </summary>
        private async Task FillOperationExecutionPointCornerPropertiesAsync(OperationExecution execution, ServiceEntity service, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> allPointCorners)
        {
            ServiceEntity parentService = await (await AllServices.Instance).GetServiceAsync(execution.ParentServiceNumber) ?? service;

            bool isDelivery = parentService.IsDeliveryType();
            bool isPartialDelivery = execution.IsPartialDelivery();

            execution.AvailablePointCorners = (await PointCornerStatesList.GetPointCornerStatesForExecutionAsync(isDelivery, isPartialDelivery, pointCornerStates, allPointCorners)).OrderBy(pc => pc.Order).ToList();
            execution.DefaultPointCorner = await PointCornerStatesList.GetDefaultPointCornerForExecutionAsync(_execution.AvailablePointCorners, parentService, execution.HasMultipleServices);
            execution.SelectedPointCorner = execution.DefaultPointCorner;
        }

        /// <summary>
        /// Returns true with an empty message when point corners exist. Otherwise it returns false
        /// with a localized error, and the error key depends on whether the execution is a delivery
        /// or a picking.
        /// </summary>
        public (bool, string) HasPointCorners()
        {
            if (Execution.AvailablePointCorners?.Any() == true)
            {
                return (true, "");
            }

            string message = Execution.IsDeliveryType() ? "Message_Error_ServiceFinalize_PointCornersEmpty" : "Message_Error_PickingFinalize_PointCornersEmpty";

            return (false, TextSource.GetText(message));
        }

        /// <summary>
        /// OR over all services under the lock. An empty execution gives false, and one service
        /// with MustFillDni set is enough for true.
        /// </summary>
        public async Task<bool> MustFillSignerIdInSignatureAsync()
        {
            try
            {
                await _executionSemaphore.WaitAsync();
                bool mustFillDniInSignature = false;
                foreach (KeyValuePair<string, ServiceExecution> serviceExecution in _execution.ServicesExecution)
                {
                    mustFillDniInSignature |= serviceExecution.Value.MustFillDni;
                }
                return mustFillDniInSignature;
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        /// <summary>
        /// Same OR pattern as above, but each service's parent is asked asynchronously instead of
        /// using a stored flag. This needs every ServiceExecution.Parent to be set.
        /// </summary>
        public async Task<bool> MustFillSignerIdInPhotoAsync()
        {
            try
            {
                await _executionSemaphore.WaitAsync();
                bool mustFillDniInPhoto = false;
                foreach (var serviceExecution in _execution.ServicesExecution)
                {
                    mustFillDniInPhoto |= await serviceExecution.Value.Parent.MustFillDNIInPhoto();
                }
                return mustFillDniInPhoto;
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        /// <summary>
        /// True if any service in the execution has MustSelectSignerType set; an empty execution
        /// gives false.
        /// </summary>
        public async Task<bool> MustSelectSignerTypeAsync()
        {
            try
            {
                await _executionSemaphore.WaitAsync();
                bool mustDisplaySignerTypes = false;
                foreach (KeyValuePair<string, ServiceExecution> serviceExecution in _execution.ServicesExecution)
                {
                    mustDisplaySignerTypes |= serviceExecution.Value.MustSelectSignerType;
                }
                return mustDisplaySignerTypes;
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        public async Task<List<SignatureCaptureTypeEnum>>AvailableSignatureTypesAsync(
            bool filterSignatureTypesForIncident = false,
            bool incidentAllowSignature = false,
            bool incidentAllowStampPhoto = false)
        {
            List<SignatureCaptureTypeEnum> availableSigTypes = new List<SignatureCaptureTypeEnum>();

            // Get del parameter that tells the signature types the operator can select.
            // When delivery: 43 else 42
            ParametersEnum paramForGet = _execution.ServiceType == ServiceTypeEnum.Delivery ? ParametersEnum.SelectSignatureType_Delivery : ParametersEnum.SelectSignatureType_Picking;
            // The parameter holds a string of one-letter codes. An empty or blank value falls back
            // to the fixed code string below.
            string availableSigTypesString = await ParametersManagerFactory.GetParamAsync<string>(paramForGet);
            if (string.IsNullOrEmpty(availableSigTypesString.Trim()))
            {
                availableSigTypesString = "SNBX";
            }

            // Get dictionary relating SignatureCaptureTypeEnum
            Dictionary<string, Enum> signatureTypes = SignatureCaptureTypeEnum.Photo.GetAttributeCodeKeyDictionary();

            // The signature type attributes values will be tested against every letter that param
            // value has.
            foreach (char letter in availableSigTypesString)
            {
                // Letters with no matching code are skipped silently. A repeated letter adds the
                // same type twice, and that duplicate is removed by the Except step at the end.
                if (signatureTypes.ContainsKey(letter.ToString()))
                {
                    SignatureCaptureTypeEnum sigType = (SignatureCaptureTypeEnum)signatureTypes[letter.ToString()];
                    availableSigTypes.Add(sigType);
                }
            }

            // This tweaks could be needed when a service has an incident with
            // "SignNotPossible" && "ImpossiblePhoto" bit fields, because at that time
            // the signature type that could be selected is regulated at different places:
            // bool filterSignatureTypesForIncident
            // bool incidentAllowSignature
            // bool incidentAllowStampPhoto
            if (filterSignatureTypesForIncident)
            {
                // For an incident, only Photo and Signature can remain. Each one is then dropped
                // when its allow flag is false. For example, with incidentAllowSignature true and
                // incidentAllowStampPhoto false, only Signature is left.
                availableSigTypes.RemoveAll(s => s != SignatureCaptureTypeEnum.Photo && s != SignatureCaptureTypeEnum.Signature);

                // Signature
                if (!incidentAllowSignature)
                {
                    if (availableSigTypes.Any(a => a == SignatureCaptureTypeEnum.Signature))
                    {
                        availableSigTypes.Remove(SignatureCaptureTypeEnum.Signature);
                    }
                }

                // StampPhoto
                if (!incidentAllowStampPhoto)
                {
                    if (availableSigTypes.Any(a => a == SignatureCaptureTypeEnum.Photo))
                    {
                        availableSigTypes.Remove(SignatureCaptureTypeEnum.Photo);
                    }
                }

                // When there is no signature captures select Signature.
                if (availableSigTypes.Count() == 0)
                {
                    // If both were removed, Signature is forced back so the incident always has
                    // one option.
                    availableSigTypes.Add(SignatureCaptureTypeEnum.Signature);
                }
            }

            // Check if citibox is at SignNotAllowed.
            var useCitibox = await ParametersManagerFactory.GetParamAsync<bool>(ParametersEnum.CitiboxHybridService, false);
            if (availableSigTypes.Contains(SignatureCaptureTypeEnum.Citibox))
            {
                // Citibox is removed when the execution has more than one service. It is also
                // removed when the single service allows Citibox-affected volumes but the
                // CitiboxHybridService parameter is false. This relies on at least one service
                // being present.
                if (Execution.HasMultipleServices || (Execution.ServicesExecution.First().Value.AllowCitiboxAffectedVolumes() && !useCitibox))
                {
                    availableSigTypes.Remove(SignatureCaptureTypeEnum.Citibox);
                }
            }

            //Get values not allowed by the services
            availableSigTypes = availableSigTypes.GroupJoin(SignatureTypesNotAllowed, available => available, allowed => allowed, (available, subset) => new { available, subset })
                                                  .SelectMany(a => a.subset.DefaultIfEmpty(), (a, sub) => a.available).Except(SignatureTypesNotAllowed).ToList();

            return availableSigTypes;
        }

        #endregion

        #region Private Methods
        private void UnsubscribeServicesChangedMessage()
        {
            // Unsubscribes only when a token is held and then forgets it, so calling this twice is
            // harmless.
            if (_allServicesChangedToken != null)
            {
                NotificationService.Unsubscribe(_allServicesChangedToken);

                _allServicesChangedToken = null;
            }
        }
        #endregion

        /// <summary>
        /// Logs the state, tears everything down, then publishes the updated notification. It does
        /// not take the execution lock, which is why ReloadAsync's catch block can call it while
        /// holding that lock.
        /// </summary>
        public async Task CancelExecutionAsync()
        {
            await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                .AppendLine("Cancelling the execution")
                                                .AppendLine($"Execution is null: {_execution == null}")
                                                .AppendLine($"ServicesExecution is null: {_execution?.ServicesExecution == null}")
                                                .AppendLine($"Current services: {ServicesNumbers}")
                                                .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                .ToString(),
                                         nameof(CurrentExecution) + "." + nameof(CancelExecutionAsync));
            await ClearExecutionAsync();
            await OnExecutionUpdatedAsync();
        }

        public async Task RemoveServiceExecutionAsync(string serviceNumber)
        {
            // The lock is awaited before the try block here, so Release only runs after a
            // successful acquire.
            await _executionSemaphore.WaitAsync();
            try
            {
                if (_execution.ServicesExecution.ContainsKey(serviceNumber))
                {
                    // Service photo will not be used so it has to be deleted
                    if (this[serviceNumber].HasAssociatedDetailPhoto)
                    {
                        await DeletePhotoAsync(this[serviceNumber].AssociatedDetailPhoto);
                    }

                    await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                            .AppendLine("Removing an execution")
                                                            .AppendLine($"Current services: {ServicesNumbers}")
                                                            .AppendLine($"Service number removed: {serviceNumber}")
                                                            .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                            .ToString(),
                                                     nameof(CurrentExecution) + "." + nameof(RemoveServiceExecutionAsync));
                    _execution.ServicesExecution.Remove(serviceNumber);
                }
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        private async Task DeletePhotoAsync(PhotoInfo photoInfo)
        {
            // Each path is checked before deletion, so a file that is already gone is skipped
            // instead of attempted.
            if (await StorageManager.FileExistsAsync(StorageLocation.Normal, photoInfo.Path))
            {
                await StorageManager.DeleteFileAsync(StorageLocation.Normal, photoInfo.Path);
            }

            if (await StorageManager.FileExistsAsync(StorageLocation.Normal, photoInfo.ThumbnailPath))
            {
                await StorageManager.DeleteFileAsync(StorageLocation.Normal, photoInfo.ThumbnailPath);
            }
        }

        private async Task DeleteAssignmentsAsync()
        {
            // Only executions in ConfirmDeliveryOrder mode touch assignments. Each matching
            // assignment is deleted from the local store and from the in-memory list, and then the
            // whole list is cleared.
            if (_execution.ServicesExecution != null && _execution.Mode == ExecutionModeEnum.ConfirmDeliveryOrder)
            {
                foreach (KeyValuePair<string, ServiceExecution> executionItem in _execution.ServicesExecution)
                {
                    if (ServiceAssignmentList.Instance.Assignments.ContainsKey(executionItem.Key))
                    {
                        var assignmentToDelete = ServiceAssignmentList.Instance.Assignments[executionItem.Key];
                        await LocalStore.ServiceAssignments.DeleteAsync(assignmentToDelete, assignmentToDelete.AssignmentType);
                        await ServiceAssignmentList.Instance.DeleteServiceAsync(executionItem.Key);
                    }
                }

                await ServiceAssignmentList.Instance.ClearAsync();
            }
        }

        private Task OnExecutionUpdatedAsync()
        {
            return NotificationService.PublishAsync(new NotificationExecutionUpdatedMessage());
        }

        /// <summary>
        /// Runs from the collection-change handler while it holds the lock. The changed message
        /// goes out by delayed publish and the updated message right away. A Terminate action on an
        /// active execution also clears it, which is lock-free and so safe inside the handler.
        /// </summary>
        private async Task OnExecutionChangedAsync(ExecutionChangedActionEnum action, bool paymentCanceled, List<string> changedIDs, List<string> remainingServiceIds)
        {
            // Must do this ALWAYS so the attached computer knows the task has been completed and must be removed
            var pickType = GetPickType();
            await NotificationService.DelayedPublishAsync(
                new NotificationExecutionChangedMessage(this, action, paymentCanceled, pickType, changedIDs, remainingServiceIds));
            await NotificationService.PublishAsync(new NotificationExecutionUpdatedMessage());

            if (ExecutionActive && action == ExecutionChangedActionEnum.Terminate)
            {
                await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                            .AppendLine("Clearing the execution on execution changed marked to terminate")
                                                            .AppendLine($"Execution is null: {_execution == null}")
                                                            .AppendLine($"ServicesExecution is null: {_execution?.ServicesExecution == null}")
                                                            .AppendLine($"Current services: {ServicesNumbers}")
                                                            .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                            .ToString(),
                                                     nameof(CurrentExecution) + "." + nameof(OnExecutionChangedAsync));
                await ClearExecutionAsync();
            }
        }

        /// <summary>
        /// Handler for service list changes published on the "allservices" channel. It holds the
        /// lock for its whole run, so it must not call SerializeAsync. It does not, and it cancels
        /// payments through RequestCancelPaymentOrderAsync, which does not save.
        /// </summary>
        private async Task AllServices_CollectionChanged(NotificationCollectionChangedMessage message)
        {
            // The whole handler runs under the lock so it cannot overlap an add, a finish, a save
            // or a reload.
            await _executionSemaphore.WaitAsync();
            try
            {
                if (ExecutionActive)
                {
                    var changes = message.Changes;

                    // Keeps only changes whose ID is one of this execution's service numbers.
                    // Changes to other services are ignored.
                    var actualChanges = changes.Join(_execution.ServicesExecution.Keys, chg => chg.ID, key => key, (chg, key) => chg);

                    // Exceptional situation. Should not happen.
                    if (actualChanges.Count() > 0)
                    {
                        AllServices actualAllServices = await AllServices.Instance;

                        bool confirmServiceContext = false;

                        // List of services changed, used later on to establish if the payment must be canceled
                        var changedServiceIds = new List<string>();

                        // An update for a service no longer assigned to the current user removes
                        // it. An update for one still assigned refreshes it, and any amount change
                        // marks the context as needing confirmation. A deletion removes it. Either
                        // way the ID goes into changedServiceIds.
                        foreach (ListItemChange change in actualChanges)
                        {
                            // Update service execution data if the service is still present.
                            if (_execution.ServicesExecution.ContainsKey(change.ID))
                            {
                                switch (change.Operation)
                                {
                                    case ListItemOperationEnum.Updated:
                                        ServiceEntity updatedService = await actualAllServices.GetServiceAsync(change.ID);
                                        // If service updated is assigned to others it should be removed from the current execution
                                        if (!updatedService.IsAssignedToCurrentUser())
                                        {
                                            await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                                                    .AppendLine("Removing an execution because the service was UPDATED on synchronization")
                                                                                    .AppendLine($"Current services: {ServicesNumbers}")
                                                                                    .AppendLine($"Service number removed: {change.ID}")
                                                                                    .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                                                    .ToString(),
                                                                             nameof(CurrentExecution) + "." + nameof(AllServices_CollectionChanged));
                                            _execution.ServicesExecution.Remove(change.ID);
                                        }
                                        else
                                        {
                                            bool nextServiceContextConfirmationNeeded = await FillServiceExecutionInfo(updatedService);
                                            confirmServiceContext = confirmServiceContext || nextServiceContextConfirmationNeeded;
                                        }
                                        break;
                                    case ListItemOperationEnum.Deleted:
                                        await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                                                    .AppendLine("Removing an execution because the service was DELETED on synchronization")
                                                                                    .AppendLine($"Current services: {ServicesNumbers}")
                                                                                    .AppendLine($"Service number removed: {change.ID}")
                                                                                    .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                                                    .ToString(),
                                                                             nameof(CurrentExecution) + "." + nameof(AllServices_CollectionChanged));
                                        _execution.ServicesExecution.Remove(change.ID);
                                        break;
                                }

                                changedServiceIds.Add(change.ID);

                                // Update parent service ID when needed
                                if (_execution.ParentServiceNumber == change.ID && _execution.ServicesExecution.Count > 0)
                                {
                                    _execution.ParentServiceNumber = _execution.ServicesExecution.First().Value.ServiceNumber;
                                }
                            }
                        }

                        // Verify payment if needed
                        if (changedServiceIds.Count > 0)
                        {
                            // This will be used later on because the property "Execution.ParentServiceNumber" can change during the execution (see the bug 18238)
                            ServiceEntity service = string.IsNullOrEmpty(this.Execution.ParentServiceNumber) ? null : await actualAllServices.GetServiceAsync(this.Execution.ParentServiceNumber);

                            // Checks whether the current parent service still qualifies for a
                            // MobilePaymentTypeEnum.MyMoid payment. A null parent fails the check.
                            bool canExecute = await VerifyMyMoidPaymentExistsAsync(service);

                            // Cancel any current payment associated
                            bool paymentNullified = false;
                            // A pending payment of that type is cancelled remotely and cleared
                            // locally when it no longer qualifies or when amounts changed.
                            // RequestCancelPaymentOrderAsync does not save, which matters because
                            // the lock is held here.
                            if (MyMoidIsPending && (!canExecute || confirmServiceContext))
                            {
                                await RequestCancelPaymentOrderAsync();
                                ClearPaymentInfo();

                                paymentNullified = true;
                            }

                            // Depending on certain consitions, changes the return value "ExecutionChangedActionEnum" of the method "await OnExecutionChangedAsync(...)"
                            ExecutionChangedActionEnum resultAction = ExecutionChangedActionEnum.Review;
                            // Terminate when no services remain. None when a pending payment is
                            // still valid and no amounts changed. Review otherwise. For example,
                            // one service removed out of two, with no pending payment, gives
                            // Review.
                            if (_execution.ServicesExecution.Count == 0)
                            {
                                resultAction = ExecutionChangedActionEnum.Terminate;
                            }
                            else if (MyMoidIsPending && canExecute && !confirmServiceContext)
                            {
                                resultAction = ExecutionChangedActionEnum.None;
                            }

                            // Gets the remaining services. With this we can determine if the "servicesPendingView" must be closed because the are not any services left
                            var remainingServices = _execution.ServicesExecution != null ? _execution.ServicesExecution.Select(s => s.Key).ToList() : new List<string>();

                            await OnExecutionChangedAsync(
                                resultAction,
                                paymentNullified,
                                changedServiceIds,
                                remainingServices);
                        }
                    }
                }
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        /// <summary>
        /// Called after the new entry has been added, so a count of 1 means this is the first
        /// service. With more services, a documented service can take over only from a
        /// non-documented parent. If no parent is found by number, the first entry's service is
        /// used for that comparison.
        /// </summary>
        private bool CanBeSetAsParentService(ServiceEntity service)
        {
            if (_execution == null || _execution.ServicesExecution == null || _execution.ServicesExecution.Count == 0)
            {
                return false;
            }

            // If there is only one service, it can be set as parent
            if (_execution.ServicesExecution.Count <= 1)
            {
                return true;
            }

            // If we are adding a new service, which is not a nondocumented one: it can be set as parent IF the current parent we want to compare with is nondocumented
            var parent = GetParentService();
            if (parent == null)
            {
                parent = Execution.ServicesExecution.Values.FirstOrDefault().Parent;
            }

            if (parent.IsNonDocumented() && !service.IsNonDocumented())
            {
                return true;
            }

            // Otherwise: the parent can not be set
            return false;
        }

        /// <summary>
        /// The Where is lazy, so the filter runs against the live dictionary each time the result
        /// is enumerated.
        /// </summary>
        public async Task<IEnumerable<ServiceExecution>> GetExecutionsWithReturnsAsync()
        {
            IServiceReturnTypes serviceReturnTypesList = await ServiceReturnTypesListFactory.LoadAndGetInstanceAsync();
            return Execution.ServicesExecution.Values.Where(serv => serviceReturnTypesList.MustAskReturn(serv.MustPickReturn)); ;
        }

        public string GetRecipientName()
        {
            // Recipient names are compared case-insensitively with the current culture, so "X" and
            // "x" count once. Several names give a localized count, and one name gives "Sender" or
            // "Recipient" plus the name. None gives an empty string.
            IEnumerable<string> recipientNames = Execution.ServicesExecution.Values.Select(execution => execution.Parent.Customer2Name).Distinct(StringComparer.CurrentCultureIgnoreCase);
            string recipientName = "";
            if (recipientNames.Count() > 1)
            {
                recipientName = Execution.IsDeliveryType() ? string.Format(TextSource.GetText("SignatureCaptureModel_RecipientInfo_NumberOfSenders"), recipientNames.Count()) : string.Format(TextSource.GetText("SignatureCaptureModel_RecipientInfo_NumberOfReceivers"), recipientNames.Count());
            }
            else if (recipientNames.Count() == 1)
            {
                recipientName = string.Format("{0} {1}", Execution.IsDeliveryType() ? TextSource.GetText("Common_Sender") : TextSource.GetText("Common_Recipient"), recipientNames.First());
            }
            return recipientName.Trim();
        }

        public List<string> GetEmails()
        {
            // Distinct non-empty emails of the execution's services, compared case-insensitively.
            return Execution.ServicesExecution.Where(execution => !string.IsNullOrEmpty(execution.Value.Parent.Email)).Select(execution => execution.Value.Parent.Email).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        public bool AllowEmail()
        {
            // Email is offered only when the parent service is not a delivery. This depends on
            // GetParentService finding the parent.
            return !GetParentService().IsDeliveryType();
        }

        public string GetRecipientReference()
        {
            // Same pattern as GetRecipientName, using non-empty customer references: a localized
            // count for several, a "Reference" label plus the value for one, and "" for none.
            IEnumerable<string> emissionTypes = Execution.ServicesExecution.Values.Where(exec => !string.IsNullOrEmpty(exec.Parent.CustomerReference)).Select(exec => exec.Parent.CustomerReference).Distinct(StringComparer.CurrentCultureIgnoreCase);
            string recipientReference = "";
            if (emissionTypes.Count() > 1)
            {
                recipientReference = string.Format(TextSource.GetText("SignatureCaptureModel_RecipientInfo_NumberOfReferences"), emissionTypes.Count());
            }
            else if (emissionTypes.Count() == 1)
            {
                recipientReference = $"{TextSource.GetText("Common_Reference")} {emissionTypes.First()}";
            }
            return recipientReference.Trim();
        }

        public ServicePickTypeEnum GetPickType()
        {
            // Uses the pick type of the first entry in dictionary order. No execution or no
            // services gives WithoutPick.
            return Execution?.ServicesExecution?.Count > 0 ? Execution.ServicesExecution.First().Value.PickType : ServicePickTypeEnum.WithoutPick;
        }

        public async Task<IEnumerable<ReceiverType>> GetSignerTypesAsync()
        {
            IReceiverTypes receiverTypes = await ReceiverTypesFactory.LoadAndGetInstanceAsync();
            List<ReceiverType> signerTypes = new List<ReceiverType>();
            // The default receiver type for the execution's delivery or picking mode always comes
            // first in the list, followed by the rest for that mode.
            ReceiverType defaultSigner = receiverTypes.GetDefaultReceiverType(_execution.IsDeliveryType());
            signerTypes.Add(defaultSigner);
            signerTypes.AddRange(receiverTypes.GetReceiverTypes(_execution.IsDeliveryType()));
            return signerTypes;
        }

        public async Task<bool> HasNoSignatureTypesAllowedAsync()
        {
            Dictionary<string, Enum> allSignatureTypes = SignatureCaptureTypeEnum.Photo.GetAttributeCodeKeyDictionary();
            // None cannot not be taken in account, because even when all the other signature types missing, None is allowed to be taken in account
            allSignatureTypes.Remove(SignatureCaptureTypeEnum.None.ToString("G"));

            await LoadSignatureTypesNotAllowedAsync();
            // True when the number of not-allowed types equals the number of remaining codes. For
            // example, four remaining codes and four not-allowed types give true. The not-allowed
            // list is reloaded first so the comparison uses the current services.
            return allSignatureTypes.Count == SignatureTypesNotAllowed.Count();
        }

        private async Task LoadSignatureTypesNotAllowedAsync()
        {
            var notAllowed = await ServiceBitFieldsManager.GetSignatureTypesNotAllowedAsync(
                Execution.ServicesExecution.Select(s => s.Value.Parent));

            SignatureTypesNotAllowed = notAllowed;
        }

        public async Task<IEnumerable<string>> GetUsualExpressionsAsync()
        {
            var usualExpressionsContext = Execution.IsDeliveryType() ? UsualExpressionContextEnum.SignatureCapture_Delivery.GetCode() : UsualExpressionContextEnum.SignatureCapture_Picking.GetCode();
            var usualExpressionDefinition = await UsualExpressionsFactory.LoadAndGetInstanceAsync();

            return usualExpressionDefinition.GetUsualExpressionsByContext(usualExpressionsContext);
        }

        public async Task SetAmountsAsync(decimal totalPayment, IEnumerable<AmountsInfo> amounts, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> pointCorners)
        {
            // Every AmountsInfo must name a service already in the dictionary, otherwise the
            // dictionary indexer throws. Only the fields written here change, and the total is
            // replaced.
            foreach (AmountsInfo info in amounts)
            {
                Execution.ServicesExecution[info.ServiceNumber].Reembursement = info.Reembursement;
                Execution.ServicesExecution[info.ServiceNumber].VolumesProcessed = info.ProcessedVolumes;
                Execution.ServicesExecution[info.ServiceNumber].ShippingCostPaid = info.ShippingCostPaid;
            }
            Execution.TotalPayment = totalPayment;

            // Point corners are recomputed because partial state can change with processed
            // volumes. That recomputation also resets SelectedPointCorner to the default.
            ServiceEntity defaultParentService = GetParentService() ?? Execution.ServicesExecution.Values.FirstOrDefault().Parent;

            await FillOperationExecutionPointCornerPropertiesAsync(Execution, defaultParentService, pointCornerStates, pointCorners);
        }
        #region MyMoid Methods

        public async Task SetPaymentInfoAsync()
        {
            PaymentInfo.Amount = Execution.TotalPayment;
            PaymentInfo.NumberOfServices = Execution.ServicesExecution.Count;
            PaymentInfo.NumberOfVolumes = GetProcessedVolumesCount();
            PaymentInfo.ServiceType = Execution.ServiceType;

            PaymentInfo.AvailablePaymentTypes.Clear();

            await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                    .AppendLine("Getting the parent service.")
                                                    .AppendLine($"Execution is null: {_execution == null}")
                                                    .AppendLine($"ServicesExecution is null: {_execution?.ServicesExecution == null}")
                                                    .AppendLine($"Current services: {ServicesNumbers}")
                                                    .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                    .ToString(),
                                             nameof(CurrentExecution) + "." + nameof(SetPaymentInfoAsync));
            ServiceEntity parentService = GetParentService();
            // The phone is taken from the parent service only while no payment has started, so a
            // number entered for an earlier attempt is kept.
            if (PaymentInfo.State == MobilePaymentStateEnum.None)
            {
                PaymentInfo.PhoneNumber = string.IsNullOrEmpty(parentService.CustomerPhone) ? "" : parentService.CustomerPhone.Trim();
            }

            // MyMoid is listed first when the parent qualifies, and Cash is always offered.
            // SerializeAsync takes the lock, so this must not be called from code that already
            // holds it.
            if (await VerifyMyMoidPaymentExistsAsync(parentService))
            {
                PaymentInfo.AvailablePaymentTypes.Add(MobilePaymentTypeEnum.MyMoid);
            }
            PaymentInfo.AvailablePaymentTypes.Add(MobilePaymentTypeEnum.Cash);

            await SerializeAsync();
        }

        public void SetCourierInfo(string trackingNumber, string labelCode, string phoneNumber, string notes, ServicePickTypeEnum pickType, string subtitle)
        {
            // Replaces any earlier courier information as a whole.
            _execution.CourierInfo = new CourierExecution { TrackingNumber = trackingNumber, LabelCode = labelCode, PhoneNumber = phoneNumber, Notes = notes, PickType = pickType, SubTitle = subtitle };
        }
        #endregion

        public int GetProcessedVolumesCount()
        {
            return Execution?.ServicesExecution.GetProcessedVolumesSum() ?? 0;
        }

        public int GetTotalVolumesCount()
        {
            return Execution?.ServicesExecution.GetTotalVolumesSum() ?? 0;
        }

        public bool IsPartialDelivery()
        {
            if (!Execution.IsDeliveryType())
            {
                return false;
            }

            // Partial means a delivery with fewer processed than total volumes. For example, 3 of
            // 5 gives true and 5 of 5 gives false. Non-deliveries are never partial.
            return GetProcessedVolumesCount() < GetTotalVolumesCount();
        }

        public async Task SetInstructionsSelectionAsync(IEnumerable<AssistantInstruction> instructions)
        {
            // errorContext names the step that was running so the log shows whether the selection
            // change or the save failed. Errors are logged and not rethrown.
            string errorContext = "set instructions as selected";
            try
            {
                Assistant.ChangeInstructionsSelection(instructions);
                errorContext = "serialize";
                await SerializeAsync();
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex, errorContext);
            }
        }

        #region Lifetime
        private async Task ClearExecutionAsync()
        {
            // Unsubscribes first so no collection-change handler starts during teardown. This
            // method takes no lock, and it runs from inside locked paths: FinishExecutionAsync,
            // the handler's Terminate path and ReloadAsync's error path. It must stay lock-free.
            UnsubscribeServicesChangedMessage();

            if (_execution != null)
            {
                if (_execution.ServicesExecution != null)
                {
                    await DeleteAssignmentsAsync();

                    await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                            .AppendLine("Clearing the execution list")
                                                            .AppendLine($"Current services: {ServicesNumbers}")
                                                            .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                            .ToString(),
                                                     nameof(CurrentExecution) + "." + nameof(ClearExecutionAsync));
                    // The dictionary is emptied but _execution is kept, so later reads of
                    // Execution find an empty execution rather than null.
                    _execution.ServicesExecution.Clear();
                }

                if (_execution.DocumentPhotos != null)
                {
                    foreach (var capturePhoto in _execution.DocumentPhotos)
                    {
                        await capturePhoto.Photo.DeleteAsync(StorageManager);
                    }
                }

                if (_execution.Photos != null)
                {
                    await _execution.Photos.DeletePhotosAsync(StorageManager);
                }

                if (_execution.AnomalyPhotos != null)
                {
                    await _execution.AnomalyPhotos.DeletePhotosAsync(StorageManager);
                }
            }

            CitiboxBoxNumber = null;
            CitiboxDepositedVolume = null;

            ExecutionActive = false;

            // Removing the saved file means ReloadAsync finds nothing pending after a cancel or
            // finish.
            await DeleteSerializedExecutionAsync();
            ClearPaymentInfo();

            // Reset to an empty list so AvailableSignatureTypesAsync can subtract from it before
            // any service is added.
            SignatureTypesNotAllowed = new List<SignatureCaptureTypeEnum>();
        }

        public async Task<FinishExecutionResultEnum> FinishExecutionAsync()
        {
            FinishExecutionResultEnum finishExecutionResult = FinishExecutionResultEnum.Busy;

            // Another operation on the execution is in progress: do not wait for it
            if (_executionSemaphore.CurrentCount <= 0)
            {
                return finishExecutionResult;
            }

            await _executionSemaphore.WaitAsync();
            try
            {
                // A missing photo file aborts the finish with MissingPhotoFile. The check also
                // trims missing entries so a retry can proceed.
                if (await CheckForMissingPhotoFilesAsync(_execution))
                {
                    return FinishExecutionResultEnum.MissingPhotoFile;
                }

                finishExecutionResult = await CompleteExecutionAsync(_execution);

                await LoggingManager.Instance.LogExecutionTraceAsync(new StringBuilder()
                                                        .AppendLine("Clearing the execution on execution completed.")
                                                        .AppendLine($"Execution is null: {_execution == null}")
                                                        .AppendLine($"ServicesExecution is null: {_execution?.ServicesExecution == null}")
                                                        .AppendLine($"Current services: {ServicesNumbers}")
                                                        .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}")
                                                        .ToString(),
                                                 nameof(CurrentExecution) + "." + nameof(FinishExecutionAsync));

                // If this execution cannor be the part of mass confirm (_execution.IsExecutingCourierDeposit == false) OR there are no pending volumes to deposit, must remove the services routing here
                if (!Execution.IsExecutingCourierDeposit || !ServiceExecutionVolumesExtensions.VolumesToDepositExist(Execution.ServicesExecution))
                {
                    // This invalidates the route stops previously assigned to the services executed. This means the operator will
                    // be routed to that services again. This is useful for repicks, for instance.
                    await RoutePlanner.InvalidateRouteStopsAsync(_execution.ServicesExecution.Keys, true);

                    await ClearExecutionAsync();
                }
                await OnExecutionUpdatedAsync();

                return finishExecutionResult;
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        private async Task<FinishExecutionResultEnum> CompleteExecutionAsync(OperationExecution operationExecution)
        {
            List<string> documentFilenames = null;
            List<string> photosFilenames = null;
            try
            {
                // An empty execution finishes as Ok without saving or uploading anything.
                if (operationExecution.ServicesExecution.Count == 0)
                {
                    return FinishExecutionResultEnum.Ok;
                }

                var operationIds = operationExecution.GetOperationIds();
                // GetPartialServices is consulted per service below to choose the completed
                // operation type.
                var partialServices = operationExecution.GetPartialServices();

                var parentService = GetParentService();

                // If there is a parent service it must be marked as finalized
                await parentService.ChangeFinalizedStateAsync(operationExecution.ServicesExecution[parentService.Number], operationExecution.Notes);
                // First, save signature and photos
                if (parentService.IsObtainedOnline)
                {
                    // For the services obtained online, get the value of UpToDateState from the execution service
                    var serviceToModify = await (await AllServices.Instance).GetServiceAsync(parentService.Number);
                    if (serviceToModify != null)
                    {
                        serviceToModify.UpToDateState = parentService.UpToDateState;
                    }
                }

                // Obtenemos el estado de servicio en el que se va a finalizar para adjuntarlo al nombre de archivo de las fotos.
                // Also we have to calculate the bill code as it appears in the end operation record
                var parentServiceState = await parentService.GetCurrentStateForFilenameAsync();

                // Signature, general photos and obligatory document photos are saved before the
                // per-service loop, because every upload carries the resulting file names and
                // global image result.
                var signatureSaveResult = await ServiceImages.SaveExecutionImageAsync(operationExecution, operationIds, parentService.Number, parentServiceState);
                ImageSaveEnum photosSaveResult;
                (photosSaveResult, photosFilenames) = await ServiceImages.SaveExecutionPhotosAsync(operationExecution, parentService.Number, parentServiceState, operationIds);

                var docsSaveResult = ImageSaveEnum.Ok;

                if (operationExecution.DocumentCaptures != null && operationExecution.DocumentCaptures.Count() > 0)
                {
                    (docsSaveResult, documentFilenames) = await ServiceImages.SaveObligatoryPhotosAsync(operationExecution, parentService.Number, parentServiceState, operationIds);
                }

                // An execution with no date gets the current time, and that same date is used for
                // every upload queued below.
                if (operationExecution.Date == DateTime.MinValue)
                {
                    operationExecution.Date = DateTime.Now.GetCurrentDateTime();
                }

                IAllServiceLocalChanges servicesLocalChanges = await ServicesLocalChangesFactory.LoadAndGetInstanceAsync();

                // Now observe the flags on all the services in the operation to notify the view it should refresh itself when done.
                bool confirmationNeeded = false;

                // List of uploads sent as a block to the MobileOperationsList
                List<KeyValuePair<OperationTypeEnum, UploadOperation>> uploads = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

                foreach (ServiceExecution executionInfo in operationExecution.ServicesExecution.Values)
                {
                    ServiceEntity service = executionInfo.Parent;

                    await service.ChangeFinalizedStateAsync(executionInfo, operationExecution.Notes);
                    await servicesLocalChanges.ChangeServiceDeliveredVolumesAsync(service, executionInfo);

                    MobileOperationFinalizeServiceModel executionParams = await service.GetExecutionParamsAsync(operationExecution, executionInfo);
                    executionParams.DocumentsFileNames = documentFilenames;
                    executionParams.ImagesFileNames = photosFilenames;
                    executionParams.SavedImages = ServiceImages.GetImageSaveGlobalResult(photosSaveResult, signatureSaveResult);

                    // Delposit volumes to confirm selected volumes
                    foreach (Volume volume in executionInfo.GetVolumesToFinalizeDeposit())
                    {
                        volume.DepositState = VolumeDepositStateEnum.DepositedWithDeliveryAfterFinalize;
                    }

                    // Case where service depend of Citibox
                    if (!string.IsNullOrEmpty(CitiboxDepositedVolume) && !string.IsNullOrEmpty(CitiboxBoxNumber))
                    {
                        executionParams.LockerDetails = new { DepositedVolume = CitiboxDepositedVolume, BoxNumber = CitiboxBoxNumber };
                    }

                    // operationIds pairs operation ids (Key) with service numbers (Value); the
                    // first pair for this service supplies its operation id and must exist.
                    var operId = operationIds.First(v => v.Value == service.Number).Key;
                    OperationTypeEnum opertType = service.GetCompletedOperationType(_execution.Mode, partialServices.ContainsKey(service.Number));
                    var upload = await MobileOperationsFactory.GetUploadOperationAsync(service, opertType, executionParams, operId, operationExecution.Date);
                    // Uploads are collected and handed over in one call after the loop instead of
                    // one by one.
                    uploads.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(opertType, upload));

                    // Process returns for this service execution
                    UnconfirmedServicesReturnEnum returnResult = await service.ProcessExecutionReturnsAsync(operationExecution);

                    // Finally, process the unconfirmed services
                    // This is called regardless of the return result
                    bool pendingConfirmationFlag = await service.ProcessUnconfirmedServicesAsync(operationExecution, returnResult);

                    // If any service reports pending confirmation, the result becomes
                    // DependentServicePendingConfirm.
                    confirmationNeeded = confirmationNeeded || pendingConfirmationFlag;
                }

                // Add list of upload messages to sync service
                await MobileOperationsList.Instance.AddListOfOperationsAsync(uploads, operationExecution.Date);

                // Save errors are OR-ed onto the base result as flags. For example, a photo error
                // on DependentServicePendingConfirm keeps both bits. Exceptions are logged and
                // rethrown, and FinishExecutionAsync's finally still releases the lock.
                var result = confirmationNeeded ? FinishExecutionResultEnum.DependentServicePendingConfirm : FinishExecutionResultEnum.Ok;

                // Check for errors
                if (OperationExtensionMethods.HasError(signatureSaveResult))
                {
                    result |= signatureSaveResult.GetSignatureFinishExecutionResult();
                }
                if (OperationExtensionMethods.HasError(photosSaveResult))
                {
                    result |= photosSaveResult.GetPhotoFinishExecutionResult();
                }
                if (OperationExtensionMethods.HasError(docsSaveResult))
                {
                    result |= docsSaveResult.GetDocumentFinishExecutionResult();
                }

                return result;
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        private async Task<bool> CheckForMissingPhotoFilesAsync(OperationExecution operationExecution)
        {
            foreach (KeyValuePair<string, ServiceExecution> item in operationExecution.ServicesExecution)
            {
                // At the first service whose detail photo file is missing, both paths are blanked
                // and true is returned straight away. Later services and the general photos are
                // not checked in that call.
                if (item.Value.HasAssociatedDetailPhoto)
                {
                    if (!await StorageManager.FileExistsAsync(StorageLocation.Normal, item.Value.AssociatedDetailPhoto.Path))
                    {
                        item.Value.AssociatedDetailPhoto.Path = "";
                        item.Value.AssociatedDetailPhoto.ThumbnailPath = "";
                        return true;
                    }
                }
            }

            var photosToRemove = new List<PhotoInfo>();
            // General and document photos whose files are gone are collected and removed from the
            // execution. The result is true if any were removed.
            foreach (PhotoInfo photo in operationExecution.Photos)
            {
                if (!await StorageManager.FileExistsAsync(StorageLocation.Normal, photo.Path))
                {
                    photosToRemove.Add(photo);
                }
            }

            var docPhotosToRemove = new List<PhotoInfo>();
            foreach (CapturePhoto capturePhoto in operationExecution.DocumentPhotos)
            {
                if (!await StorageManager.FileExistsAsync(StorageLocation.Normal, capturePhoto.Photo.Path))
                {
                    docPhotosToRemove.Add(capturePhoto.Photo);
                }
            }

            RemoveMissingPhotos(operationExecution, photosToRemove, docPhotosToRemove);
            return photosToRemove.Any() || docPhotosToRemove.Any();
        }

        public void RemoveMissingPhotos(IEnumerable<PhotoInfo> photosToRemove, IEnumerable<PhotoInfo> docPhotosToRemove = null)
        {
            // Public wrapper that applies the removal to the current execution.
            RemoveMissingPhotos(_execution, photosToRemove, docPhotosToRemove);
        }

        public bool ExisteAny22DigitsBarcodeForService(string serviceNumber)
        {
            // Returns true at the first barcode that ServiceBarcodeLogic classifies as 22-digit.
            // Null or empty barcodes give false, and an unknown service number makes the
            // dictionary indexer throw.
            if (_execution.ServicesExecution[serviceNumber].Barcodes != null)
            {
                foreach (string barcode in _execution.ServicesExecution[serviceNumber].Barcodes)
                {
                    if (ServiceBarcodeLogic.Instance.GetBarcodeType(barcode) == ServiceBarcodeTypeEnum.Barcode22Digits)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        private void RemoveMissingPhotos(OperationExecution execution, IEnumerable<PhotoInfo> photosToRemove, IEnumerable<PhotoInfo> docPhotosToRemove = null)
        {
            // Entries are matched with Contains, which uses PhotoInfo's equality. Document photos
            // are left alone when no second list is given.
            execution.Photos.RemoveAll(p => photosToRemove.Contains(p));
            if (docPhotosToRemove != null)
            {
                execution.DocumentPhotos.RemoveAll(d => docPhotosToRemove.Contains(d.Photo));
            }
        }

        private ServiceEntity GetParentService()
        {
            // Finds the parent entry case-insensitively through ToLower on both sides. Returns
            // null when no key matches, which several callers handle by falling back to the first
            // entry.
            return Execution.ServicesExecution.FirstOrDefault(s => s.Key.ToLower() == Execution.ParentServiceNumber.ToLower()).Value?.Parent;
        }

        public bool GetAllowOffersValue() { return _execution.AllowOffers; }
        public bool GetDoNotWantOffersValue() { return _execution.DoNotWantOffers; }

        /// <summary>
        /// Overrides the value computed in FillOperationExecutionInfoAsync until the next service
        /// is added and it is recomputed; SetDoNotWantOffersValue does the same.
        /// </summary>
        public void SetAllowOffersValue(bool allowOffers)
        {
            _execution.AllowOffers = allowOffers;
        }

        public void SetDoNotWantOffersValue(bool doNotWantOffers)
        {
            _execution.DoNotWantOffers = doNotWantOffers;
        }

        public bool HasSignature
        {
            get
            {
                return Execution?.Signature != null;
            }
        }

        public void ClearSignature()
        {
            // The signature is disposed before the reference is dropped, and a missing signature
            // is a no-op.
            if (Execution.Signature != null)
            {
                Execution.Signature.Dispose();
                Execution.Signature = null;
            }
        }

        public async Task<bool> IsSignerNameLockedToCurrentCustomerName()
        {
            // True as soon as any service's signer name is blocked to the titular. An empty
            // execution gives false.
            foreach (ServiceExecution ex in _execution.ServicesExecution.Values)
            {
                if (await ex.Parent.IsSignerNameBlockedToTitular())
                {
                    return true;
                }
            }
            return false;
        }

        public Task<bool> IsSignatureOptionalOnSigningType()
        {
            var services = _execution.ServicesExecution.Values.Select(s => s.Parent);

            // Asks the bit-field manager for NotSignDoubt across all the execution's services.
            return ServiceBitFieldsManager.GetFieldValue(SignTypesAllowedEnum.NotSignDoubt, services);
        }

        public async Task<bool> MustValidateFiscalIdAsync()
        {
            foreach (ServiceExecution ex in _execution.ServicesExecution.Values)
            {
                if (await ex.Parent.MustValidateFiscalIdAsync())
                {
                    return true;
                }
            }
            return false;
        }

        public async Task<string> GetPersonalIdForValidationAsync()
        {
            // Returns the first non-empty ID in dictionary order. A delivery service contributes
            // CustomerFiscalID and any other service contributes CustomerFiscalIdPicking. For
            // example, a picking service with only CustomerFiscalID set is skipped. No match gives
            // "".
            foreach (ServiceExecution ex in _execution.ServicesExecution.Values)
            {
                if (ex.Parent.IsDeliveryType())
                {
                    if (!string.IsNullOrEmpty(ex.Parent.CustomerFiscalID))
                    {
                        return ex.Parent.CustomerFiscalID;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(ex.Parent.CustomerFiscalIdPicking))
                    {
                        return ex.Parent.CustomerFiscalIdPicking;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// The single shared instance that callers use; the constructor is private.
        /// </summary>
        public static CurrentExecution Instance = new CurrentExecution();

        #endregion

        /// <summary>
        /// One-slot SemaphoreSlim used as a non-reentrant async lock. It is taken by
        /// AddServiceExecutionAsync, RemoveServiceExecutionAsync, the three Must... queries, the
        /// collection-change handler, FinishExecutionAsync, SerializeAsync and ReloadAsync. A
        /// holder that awaited one of these would wait forever.
        /// </summary>
        private readonly SemaphoreSlim _executionSemaphore = new SemaphoreSlim(1, 1);

        private CurrentExecution()
        {
            ExecutionActive = false;
            Task.Run(() => SerializeDummyExecution());
        }

        public async Task BeginExecutionAsync(string parentServiceNumber, ServiceTypeEnum serviceType, string messengerID, string lastSelectedServiceNumber, IEnumerable<PointCornerState> pointCornerStates, IEnumerable<PointCorner> pointCorners, ExecutionModeEnum mode = ExecutionModeEnum.OrdinaryService)
        {
            // Subscribe to notification for service list changes
            UnsubscribeServicesChangedMessage();
            // The earlier subscription is dropped before subscribing again, so only one handler
            // token is held at a time.
            _allServicesChangedToken = NotificationService.Subscribe<NotificationCollectionChangedMessage>(AllServices_CollectionChanged, "allservices");

            OperationExecution previousExecution = null;
            // A payment that has started (not None or Canceled) is carried over. Its services are
            // copied in and refilled, so the new execution keeps the order already in progress.
            if (MustRecoverPreviousPaymentInfo)
            {
                previousExecution = _execution;
            }

            // The starting acknowledgement pattern matches any text of at least three characters.
            _execution = new OperationExecution
            {
                ParentServiceNumber = parentServiceNumber,
                MessengerID = messengerID,
                ServiceType = serviceType,
                Notes = "",
                AcknowledgedBy = "",
                AcknowledgedByRegex = "^.{3,}$",
                AssistantInstructions = new List<AssistantInstruction>(),
                SignatureType = SignatureCaptureTypeEnum.None
            };

            string context = nameof(CurrentExecution) + "." + nameof(BeginExecutionAsync);
            var logDetails = new StringBuilder()
                .AppendLine("Began new execution")
                .AppendLine($"Execution unique id: {_execution.SignatureID}");

            await LoggingManager.Instance.LogExecutionTraceAsync(logDetails.ToString(), context);

            FirstExecution = true;

            // Execution has started
            ExecutionActive = true;
            ExecutionWasReloaded = false;

            if (previousExecution != null)
            {
                await LoggingManager.Instance.InfoAsync($"{context}: a previous execution existed ({previousExecution.ParentServiceNumber})");

                logDetails = new StringBuilder()
                    .AppendLine("Previous execution existed")
                    .AppendLine($"Previous execution unique id: {previousExecution.SignatureID}")
                    .AppendLine($"Current execution unique id: {_execution?.SignatureID.ToString() ?? "null"}");

                await LoggingManager.Instance.LogExecutionTraceAsync(logDetails.ToString(), context);

                _execution.PaymentInfo = previousExecution.PaymentInfo;
                // The new execution's services are replaced by the previous ones. Each one is
                // refilled from AllServices so point corners, parent data and offer flags are
                // rebuilt for this execution.
                _execution.ServicesExecution.Clear();
                foreach (var serviceExecution in previousExecution.ServicesExecution)
                {
                    _execution.ServicesExecution.Add(serviceExecution.Key, serviceExecution.Value);
                    var service = await (await AllServices.Instance).GetServiceAsync(serviceExecution.Key);
                    await FillOperationExecutionInfoAsync(service, pointCornerStates, pointCorners);
                }
                _execution.TotalPayment = previousExecution.TotalPayment;
            }
            // Mode and the last selected service are set after the services are carried over.
            _execution.Mode = mode;
            _execution.LastSelectedServiceID = lastSelectedServiceNumber;
        }

        private async Task DeserializeAsync(string serializedExecution)
        {
            if (!string.IsNullOrEmpty(serializedExecution))
            {
                // The same TypeNameHandling.Auto setting as SerializeAsync, so type information
                // written there is honoured here. An empty string leaves the current state and
                // ExecutionActive as they were.
                _execution = await Task.Run(() =>
                    JsonConvert.DeserializeObject<OperationExecution>(serializedExecution,
                        new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto })) ;

                ExecutionActive = true;
            }
        }

        private void SerializeDummyExecution()
        {
            OperationExecution dummy = new OperationExecution()
            {
                AssistantInstructions = new List<AssistantInstruction>() { new AssistantInstruction() },
                DocumentPhotos = new List<CapturePhoto>() { new CapturePhoto() },
                Photos = new PhotosList(),
                AnomalyPhotos = new PhotosList(),
                ServicesExecution = new Dictionary<string, ServiceExecution>() { { "", new ServiceExecution() { Volumes = new List<Mobile.Business.Entities.Operation.Volume>() { new Mobile.Business.Entities.Operation.Volume() } } } }
            };
            var dummySerialized = JsonConvert.SerializeObject(dummy);
        }

        public async Task SerializeAsync()
        {
            try
            {
                await _executionSemaphore.WaitAsync();

                // Nothing is saved while no execution is active or when the execution is
                // read-only.
                if (!ExecutionActive || _execution.Mode == ExecutionModeEnum.ReadOnly)
                {
                    return;
                }
                // The assistant's grouped instructions are flattened into the execution so
                // ReloadAsync can rebuild Assistant from them. This needs Assistant to be set.
                _execution.AssistantInstructions = Assistant.AssistantInstructions.SelectMany(item => item.Value).ToList();
                string serializedExecution = await Task.Run(() =>
                    JsonConvert.SerializeObject(_execution, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }));

                var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();

                // The whole execution overwrites the single current-execution file in synchronous
                // storage mode.
                await StorageManager.WriteFileAsync(StorageLocation.Normal, StorageMode.Synchronous, pathManager.GetCurrentExecutionPath(), serializedExecution);
            }
            finally
            {
                _executionSemaphore.Release();
            }
        }

        private async Task DeleteSerializedExecutionAsync()
        {
            var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();

            string serializedExecutionPath = pathManager.GetCurrentExecutionPath();

            if (await StorageManager.FileExistsAsync(StorageLocation.Normal, serializedExecutionPath))
            {
                await StorageManager.DeleteFileAsync(StorageLocation.Normal, serializedExecutionPath);
            }
        }

        public async Task<ExecutionPendingEnum> ReloadAsync(string caller = "")
        {
            MethodLog logMethod = new MethodLog($"{nameof(CurrentExecution)}.{nameof(ReloadAsync)} ({caller})");
            await logMethod.LogEnterAsync();

            ExecutionPendingEnum reloadResult = ExecutionPendingEnum.NonExistent;

            try
            {
                await _executionSemaphore.WaitAsync();

                // Returns AlreadyLoaded when an execution is already in memory, so a live
                // execution is never overwritten from disk.
                if (ExecutionActive)
                {
                    await logMethod.LogPointAsync("Execution already active");
                    return ExecutionPendingEnum.AlreadyLoaded;
                }
                await logMethod.LogPointAsync("Check execution pending");

                var pathManager = await PathManagerFactory.LoadAndGetInstanceAsync();
                var currentExecutionPath = pathManager.GetCurrentExecutionPath();

                bool isPending = false;
                string serializedExecution = "";
                if (await StorageManager.FileExistsAsync(StorageLocation.Normal, currentExecutionPath))
                {
                    serializedExecution = await StorageManager.TryReadTextFileAsync(StorageLocation.Normal, currentExecutionPath);
                    // Si se ha leído correctamente la ejecución pendiente
                    isPending = !string.IsNullOrEmpty(serializedExecution);
                }
                await logMethod.LogPointAsync($"Execution pending: {isPending}");

                if (isPending)
                {
                    // The saved execution is restored only if the last user can be logged in
                    // again. Otherwise the result stays NonExistent.
                    if (await LoggedUser.TryLoginLastUserAsync(GeneralConfiguration, ProfileParametersListFactory))
                    {
                        await logMethod.LogPointAsync("Deserializing CurrentExecution");
                        await DeserializeAsync(serializedExecution);

                        FirstExecution = true;

                        var allServices = await AllServices.Instance;

                        var executionServices = allServices.GetServices(Execution.ServicesExecution.Select(s => s.Key).ToList());
                        // ServiceExecution.Parent is not serialized, so the services are looked up
                        // by number and the count is checked against the saved entries.
                        reloadResult = GetExecutionPendingResult(executionServices, Execution);

                        if (reloadResult != ExecutionPendingEnum.ErrorLoading)
                        {
                            Assistant = await AssistantLogic.GetInstanceAsync(_execution.ParentServiceNumber, _execution.AssistantInstructions, this);
                            // Now that we are sure that the full list has been deserialized, we must match each service with its services execution
                            foreach (ServiceEntity service in executionServices)
                            {
                                if (_execution.ServicesExecution.ContainsKey(service.Number))
                                {
                                    // Each restored entry gets its ServiceEntity back. Entries
                                    // with no matching service keep a null Parent, but a count
                                    // mismatch has already made the result ErrorLoading.
                                    _execution.ServicesExecution[service.Number].Parent = service;
                                }
                            }
                        }
                        else
                        {
                            // A failed load logs the user off. The exception path below also
                            // records an application error and cancels the execution, deleting the
                            // saved file.
                            await LoggedUser.LogoffUserAsync(GeneralConfiguration, BarcodeReader, BluetoothManager);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                reloadResult = ExecutionPendingEnum.ErrorLoading;
                await logMethod.LogErrorAsync(ex);

                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(ex, false);
                await LoggedUser.LogoffUserAsync(GeneralConfiguration, BarcodeReader, BluetoothManager, true);

                await CancelExecutionAsync();
            }
            finally
            {
                _executionSemaphore.Release();
                await logMethod.LogExitAsync($"Reload result: {reloadResult}");
            }

            ExecutionWasReloaded = (reloadResult == ExecutionPendingEnum.Pending || reloadResult == ExecutionPendingEnum.PendingConfirmedServices || reloadResult == ExecutionPendingEnum.PendingPartialCourierDeposit);

            return reloadResult;
        }

        private ExecutionPendingEnum GetExecutionPendingResult(IEnumerable<ServiceEntity> services, OperationExecution execution)
        {
            // The checks run in order. A count mismatch gives ErrorLoading, for example 3 saved
            // entries but only 2 services found. ConfirmDeliveryOrder mode gives
            // PendingConfirmedServices. A courier deposit with partial volumes gives
            // PendingPartialCourierDeposit. Any other mode gives Pending.
            if (services.Count() != execution.ServicesExecution.Count)
            {
                return ExecutionPendingEnum.ErrorLoading;
            }
            else if (execution.Mode == ExecutionModeEnum.ConfirmDeliveryOrder)
            {
                return ExecutionPendingEnum.PendingConfirmedServices;
            }
            else if (execution.IsExecutingCourierDeposit && ServiceExecutionVolumesExtensions.IsDepositingPartialVolumes(execution.ServicesExecution))
            {
                // All volumes of the service have have not been deposited, so the service is not done yet
                return ExecutionPendingEnum.PendingPartialCourierDeposit;
            }
            else if (execution.Mode != ExecutionModeEnum.ConfirmDeliveryOrder)
            {
                return ExecutionPendingEnum.Pending;
            }
            else
            {
                return ExecutionPendingEnum.PendingConfirmedServices;
            }
        }

        #region MyMoid Properties
        public bool HasObligatoryPayment
        {
            get
            {
                if (Execution == null)
                {
                    return false;
                }

                // Any nonzero total counts, including a negative one.
                return Execution.TotalPayment != 0;
            }
        }

        public bool CanAlterExecutionAmounts
        {
            get
            {
                // Amounts may change until the payment is Completed. VerifyPaymentOrderAsync, and
                // SubmitPaymentOrderAsync for cash, set that state.
                if (PaymentInfo == null)
                {
                    return true;
                }

                return PaymentInfo.State != MobilePaymentStateEnum.Completed;
            }
        }

        private bool MyMoidIsPending
        {
            get
            {
                // Pending means an order was placed by SetPaymentOrderAsync for the MyMoid type
                // and not yet verified or cancelled.
                return PaymentInfo.SelectedPaymentType == MobilePaymentTypeEnum.MyMoid && PaymentInfo.State == MobilePaymentStateEnum.Pending;
            }
        }

        public MobilePaymentInfo PaymentInfo
        {
            get
            {
                // Reading PaymentInfo creates an empty execution when none exists. That lets
                // ClearPaymentInfo and the payment properties run after teardown, but it leaves
                // _execution non-null.
                if (_execution == null)
                {
                    _execution = new OperationExecution();
                }
                return _execution.PaymentInfo;
            }
        }

        /// <summary>
        /// Payment type and phone changes are saved at once so a reload keeps them.
        /// </summary>
        public async Task UpdatePaymentTypeAsync(MobilePaymentTypeEnum selectedType)
        {
            PaymentInfo.SelectedPaymentType = selectedType;
            await SerializeAsync();
        }

        public async Task UpdatePaymentPhoneAsync(string phoneNumber)
        {
            PaymentInfo.PhoneNumber = phoneNumber;
            await SerializeAsync();
        }

        public async Task ResetPaymentPhoneAsync()
        {
            // Unlike the two methods above, this does not save the reset phone number.
            var service = await (await AllServices.Instance).GetServiceAsync(Execution.ParentServiceNumber);
            PaymentInfo.PhoneNumber = string.IsNullOrEmpty(service.CustomerPhone) ? "" : service.CustomerPhone.Trim();
        }

        public async Task SetPaymentOrderAsync()
        {
            var orderResult = await SafeRequestPaymentOrderAsync(nameof(CurrentExecution) + ".SetPaymentOrder",
                                                                 async () =>
            {
                Credentials credentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);
                // The amount is scaled by 100 and converted to an integer string, for example
                // 12.34 becomes "1234". The reference text is formatted with the parent service
                // number and the processed-volume count.
                Order order = new Order("MYMOID", PaymentInfo.PhoneNumber, string.Format(TextSource.GetText("Label_Payment_Reference"), Execution.ParentServiceNumber, PaymentInfo.NumberOfVolumes), Execution.ServiceType == ServiceTypeEnum.Delivery ? TextSource.GetText("Label_Payment_Concept_Delivery") : TextSource.GetText("Label_Payment_Concept_Picking"), Convert.ToInt32(PaymentInfo.Amount * 100).ToString());

                return await MobilePaymentRemoteStore.SetPaymentOrderAsync(order, credentials.Username, credentials.Password, Device.DeviceId);
            });

            // Only a successful request stores the order ID and moves the payment to Pending. A
            // failure leaves the error code set by SafeRequestPaymentOrderAsync.
            if (orderResult.Successful)
            {
                PaymentInfo.OrderID = orderResult.Result.OrderId;
                PaymentInfo.State = MobilePaymentStateEnum.Pending;

                await SerializeAsync();
            }
        }

        public async Task CancelPaymentOrderAsync()
        {
            // The cancellation is saved only if the remote call succeeded.
            if (await RequestCancelPaymentOrderAsync())
            {
                await SerializeAsync();
            }
        }

        /// <summary>
        /// On success the order ID is cleared and the state becomes Canceled. It does not save, so
        /// the collection-change handler can call it while holding the lock.
        /// </summary>
        private async Task<bool> RequestCancelPaymentOrderAsync()
        {
            var orderResult = await SafeRequestPaymentOrderAsync(nameof(CurrentExecution) + ".CancelPaymentOrder",
                                                                 async () =>
            {
                Credentials credentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);

                return await MobilePaymentRemoteStore.CancelPaymentOrderAsync(PaymentInfo.OrderID, credentials.Username, credentials.Password, Device.DeviceId);
            });

            if (orderResult.Successful)
            {
                PaymentInfo.OrderID = "";
                PaymentInfo.State = MobilePaymentStateEnum.Canceled;
            }
            return orderResult.Successful;
        }

        public async Task VerifyPaymentOrderAsync()
        {
            var orderResult = await SafeRequestPaymentOrderAsync(nameof(CurrentExecution) + ".VerifyPaymentOrder",
                                                                 async () =>
            {
                Credentials credentials = await CredentialsListFactory.GetLoggedUserCredentialsAsync(LoggedUser);

                return await MobilePaymentRemoteStore.CheckPaymentOrderAsync(PaymentInfo.OrderID, credentials.Username, credentials.Password, Device.DeviceId);
            });

            // A successful check marks the payment Completed and saves, which from then on stops
            // FillServiceExecutionInfo from refilling volumes unless amounts changed.
            if (orderResult.Successful)
            {
                PaymentInfo.State = MobilePaymentStateEnum.Completed;
                await SerializeAsync();
            }
        }

        private async Task<JalvaNex.Libraries.Utilities.Results.FunctionResult<OrderOut>> SafeRequestPaymentOrderAsync(string method, Func<Task<OrderOut>> function)
        {
            // Try to execute the remote operation (without error capturing at Ws library level)

            string errorCode = "";
            // The error code is cleared before each request so an earlier failure does not linger.
            // A ResultCode of "false" takes its error from ResultDetail, and any exception becomes
            // the fixed generic code.
            PaymentInfo.ErrorCode = "";
            OrderOut orderOut = null;
            try
            {
                orderOut = await function();
                if (orderOut.ResultCode == "false")
                {
                    errorCode = orderOut.ResultDetail;
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(method, ex);

                // This error is returned by MyMoid when connection issues arise.
                errorCode = "MYMOID_GENERIC_ERROR";
            }
            // If an error arose, set the error code to the payment info and return it
            if (!string.IsNullOrEmpty(errorCode))
            {
                PaymentInfo.ErrorCode = errorCode;
                return JalvaNex.Libraries.Utilities.Results.FunctionResult<OrderOut>.ErrorWithDetails(errorCode);
            }
            // Otherwise, return the success result
            return JalvaNex.Libraries.Utilities.Results.FunctionResult<OrderOut>.Success(orderOut);
        }

        public Task SubmitPaymentOrderAsync()
        {
            // Cash completes immediately. Other payment types keep their state, but the execution
            // is saved in every case.
            if (PaymentInfo.SelectedPaymentType == MobilePaymentTypeEnum.Cash)
            {
                PaymentInfo.State = MobilePaymentStateEnum.Completed;
            }

            return SerializeAsync();
        }

        private void ClearPaymentInfo()
        {
            // Resets state, selected type and error code. OrderID, phone and amount are left as
            // they are.
            PaymentInfo.State = MobilePaymentStateEnum.None;
            PaymentInfo.SelectedPaymentType = MobilePaymentTypeEnum.None;
            PaymentInfo.ErrorCode = "";
        }

        private async Task<bool> VerifyMyMoidPaymentExistsAsync(ServiceEntity service)
        {
            // If some of the condition to pay MyMoid is not fulfilled it is not allowed (CanPayWithMyMoid)
            if (service == null)
            {
                return false;
            }

            // The parent must meet every condition. The BlockMyMoidByAppVersion parameter must
            // read true (default false), and the execution must be a delivery with exactly one
            // service, all volumes processed and no private collection. The service also needs
            // MachineToMachineClearing reimbursement, a positive ServiceReimbursement and its own
            // MyMoidPaymentIsAllowed check to pass.
            bool canPayWithMyMoid =
                            await ParametersManagerFactory.GetParamAsync<bool>(ParametersEnum.BlockMyMoidByAppVersion, false) &&
                            Execution.ServiceType == ServiceTypeEnum.Delivery &&
                            Execution.ServicesExecution.Count == 1 &&
                            Execution.ServicesExecution.AllVolumesAreProcessed() &&
                            service.CollectType != CollectTypeEnum.PrivateCollection;

            canPayWithMyMoid = canPayWithMyMoid &&
                                service.ReimbursementType == ServiceReimbursementTypeEnum.MachineToMachineClearing &&
                                service.ServiceReimbursement > 0 &&
                                await service.MyMoidPaymentIsAllowed();
            return canPayWithMyMoid;
        }
        #endregion
    }
}
