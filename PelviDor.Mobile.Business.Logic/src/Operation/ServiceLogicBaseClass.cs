/*
 * Shared base for the per-type service logic. Subclasses supply the type-specific rules through
 * the abstract members: finalized state, due interval, contacts, point corners and start limits.
 * The concrete members build on those rules to decide assignment, overdue and waiting status,
 * route time windows and the text of the service detail screens. Finishing a service or
 * registering an issue turns the input into MobileOperation upload operations, which are queued as
 * a batch in MobileOperationsList, while local changes are recorded and route stops invalidated.
 * Static helpers do the same batching when services are received or deleted. Collaborators are
 * resolved lazily from the MvvmCross IoC container, four of them in static fields shared by every
 * subclass.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Assignment;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Logic.Operation.Services.GpsLocationManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Storage.Core;
using MvvmCross;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public abstract class ServiceLogicBaseClass
    {
        /// <summary>
        /// Image identifiers handed to the view layer as plain strings;
        /// GetDetailAuxiliaryInfoImageId returns IMAGEID_AUX_INFO for every service.
        /// </summary>
        public const string IMAGEID_DELIVERY_COMPLETED = "IMAGEID_DELIVERY_COMPLETED";
        public const string IMAGEID_DELIVERY_INCIDENT = "IMAGEID_DELIVERY_INCIDENT";
        public const string IMAGEID_DELIVERY_LATE = "IMAGEID_DELIVERY_LATE";
        public const string IMAGEID_DELIVERY_REGULAR = "IMAGEID_DELIVERY_REGULAR";
        public const string IMAGEID_DELIVERY_UNKNOWN = "IMAGEID_DELIVERY_UNKNOWN";
        public const string IMAGEID_PICKING_COMPLETED = "IMAGEID_PICKING_COMPLETED";
        public const string IMAGEID_PICKING_INCIDENT = "IMAGEID_PICKING_INCIDENT";
        public const string IMAGEID_PICKING_LATE = "IMAGEID_PICKING_LATE";
        public const string IMAGEID_PICKING_REGULAR = "IMAGEID_PICKING_REGULAR";
        public const string IMAGEID_PICKING_UNKNOWN = "IMAGEID_PICKING_UNKNOWN";
        public const string IMAGEID_AUX_INFO = "IMAGEID_AUX_INFO";

        /// <summary>
        /// Keys and values read from a state parameter's Settings string in IsWaitingAsync; every
        /// comparison lowercases both sides, so the casing of these constants does not matter.
        /// </summary>
        private const string ANOMALY_TYPE_BEHAVIOUR = "behaviour";
        private const string SETTING_TYPE_KEY = "type";
        private const string BEHAVIOUR_FUNCTION = "Function";
        private const string BEHAVIOUR_CONST_KEEPSELECTED = "KeepSelected";

        #region Protected Properties
        /// <summary>
        /// Resolved from the IoC container on every access rather than cached, so each GetText call
        /// goes through a fresh Resolve.
        /// </summary>
        protected ITextLanguageBinder TextSource
        {
            get
            {
                return Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            }
        }

        /// <summary>
        /// Fallback image id used by GetDetailMainInfoImageIdAsync when a service has no service
        /// code; it is the text of int.MinValue. It is a public static, non-readonly field, so any
        /// assignment changes it for every subclass.
        /// </summary>
        public static string ServiceCodeDefaultValue = int.MinValue.ToString();

        /// <summary>
        /// Set only by OnConfigurationsChangedAsync, so it stays null until the first
        /// NotificationConfigurationsChangedMessage arrives; IsWaitingAsync lowercases it when
        /// matching parameter languages.
        /// </summary>
        private string _currentCulture;
        /// <summary>
        /// Holds the token returned by Subscribe in the constructor, keeping a reference to the
        /// subscription for the object's lifetime.
        /// </summary>
        private SubscriptionToken _configsChangedToken;

        /// <summary>
        /// Sentinel date 1901-01-01 00:00. GetTimeLimit returns it for an empty TimeLimit, and a
        /// limit whose year is 1901 is treated as time-of-day only by IsOverdueService, IsToday,
        /// GetTimeLimit with convertMinDatesToToday and GetFormattedDeliveryTimeSlot (on DueOn).
        /// </summary>
        protected readonly DateTime DefaultTimeLimit = new DateTime(1901, 1, 1, 0, 0, 0);

        /// <summary>
        /// Static lazy properties: the first access from any subclass resolves the service and
        /// stores it in a static field, so all logic instances share one reference afterwards.
        /// </summary>
        protected static ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());
        protected static IStorageManager StorageManager => _storageManager ?? (_storageManager = Mvx.IoCProvider.Resolve<IStorageManager>());
        protected static IRoutePlannerService RoutePlanner => _routePlanner ?? (_routePlanner = Mvx.IoCProvider.Resolve<IRoutePlannerService>());
        protected static IGeneralConfiguration GeneralConfiguration => _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>());

        /// <summary>
        /// Per-instance lazy properties: each logic object resolves these on first access and keeps
        /// its own reference.
        /// </summary>
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory => _parametersManagerFactory ?? (_parametersManagerFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IParametersManager>>());
        protected IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesFactory => _serviceReturnTypesList ?? (_serviceReturnTypesList = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IServiceReturnTypes>>());
        protected IAsyncLoadableFactory<IAllServiceLocalChanges> ServicesLocalChangesFactory => _servicesLocalChangesFactory ?? (_servicesLocalChangesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllServiceLocalChanges>>());
        protected IAsyncLoadableFactory<IServiceCategoryList> ServiceCategoryListFactory => _serviceCategoryListFactory ?? (_serviceCategoryListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IServiceCategoryList>>());

        protected IPointCornerStatesList PointCornerStatesService => _pointCornerStatesService ?? (_pointCornerStatesService = Mvx.IoCProvider.Resolve<IPointCornerStatesList>());

        protected INotificationService NotificationService => _notificationService ?? (_notificationService = Mvx.IoCProvider.Resolve<INotificationService>());
        protected IServiceBitFieldsManager ServiceBitFieldsManager => _serviceBitFieldsManager ??
            (_serviceBitFieldsManager = Mvx.IoCProvider.Resolve<IServiceBitFieldsManager>());

        private static ILoggedUser _loggedUser;
        private static IStorageManager _storageManager;
        private static IRoutePlannerService _routePlanner;
        private static IGeneralConfiguration _generalConfiguration;
        private IAsyncLoadableFactory<IParametersManager> _parametersManagerFactory;
        private IAsyncLoadableFactory<IServiceReturnTypes> _serviceReturnTypesList;
        private IAsyncLoadableFactory<IAllServiceLocalChanges> _servicesLocalChangesFactory;
        private IAsyncLoadableFactory<IServiceCategoryList> _serviceCategoryListFactory;
        private IPointCornerStatesList _pointCornerStatesService;
        private INotificationService _notificationService;
        private IServiceBitFieldsManager _serviceBitFieldsManager;
        #endregion

        #region Abstract methods
        /// <summary>
        /// Minutes of lead time; IsOverdueService adds this to the current time before comparing it
        /// with the service's limit.
        /// </summary>
        protected abstract double GetServiceDueInterval();

        public abstract string GetColorCategory(ServiceEntity service, bool handleNotAssignedAsAssigned);

        public abstract string GetImageId(ServiceEntity service);

        /// <summary>
        /// Chooses which parameter GetGeofenceRadiusAsync reads for this service type.
        /// </summary>
        public abstract ParametersEnum GetGeofenceRadiusParameter();

        public abstract decimal GetReembursementAbs(ServiceEntity service);

        public abstract decimal GetReembursement(ServiceEntity service);

        public abstract bool MustSelectShippingCost(ServiceEntity service);

        public abstract bool MustAskClientIdInValorization(ServiceEntity service);

        /// <summary>
        /// State that IsFinalized compares against UpToDateState and that
        /// CheckVolumesFinalizedAsync requires of every volume.
        /// </summary>
        protected abstract ServiceStateTypeEnum GetFinalizedState();

        public abstract int GetSignerNameMaxSize(ServiceEntity service);

        public abstract string GetPhotoSignerName(ServiceEntity service);

        public abstract List<string> GetSignatureSignerName(ServiceEntity service);

        /// <summary>
        /// HasPointCorner, GetPointCornerCode and GetPointCornerType feed
        /// GetPointCornerDetailInfoAsync, which reads the code and type only after HasPointCorner
        /// returns true.
        /// </summary>
        public abstract bool HasPointCorner(ServiceEntity serviceEntity);

        public abstract string GetPointCornerCode(ServiceEntity serviceEntity);

        public abstract string GetPointCornerType(ServiceEntity serviceEntity);

        public abstract Task<string> GetDetailSourceImageIdAsync(ServiceEntity service);

        public abstract Task<string> GetDetailDestinationImageIdAsync(ServiceEntity service);

        public abstract string GetFormattedCollectType(ServiceEntity service);

        public abstract string GetNotes(ServiceEntity service);

        public abstract Task<string> GetIssueNotesAsync(ServiceEntity service);

        public abstract bool IsServiceTypeCompatible(ServiceTypeEnum serviceType);

        public abstract string GetPrimaryCustomerContact(ServiceEntity service);

        /// <summary>
        /// Contact shown after the secondary customer's name by
        /// GetFormattedDetailDestinationCustomerName.
        /// </summary>
        protected abstract string GetSecondaryCustomerContact(ServiceEntity service);

        /// <summary>
        /// Start of the service window. GetTimeLimitFormatted passes returnNullByDefault as true
        /// and omits the start part on null; GetStartTimeForRoute uses the default and reads
        /// .Value.
        /// </summary>
        public abstract DateTime? GetTimeStartLimit(ServiceEntity service, bool returnNullByDefault = false);
        #endregion

        #region Constructors
        /// <summary>
        /// Each concrete logic object starts listening for configuration changes as soon as it is
        /// constructed, which also resolves NotificationService during construction.
        /// </summary>
        public ServiceLogicBaseClass()
        {
            _configsChangedToken = NotificationService.Subscribe<NotificationConfigurationsChangedMessage>(OnConfigurationsChangedAsync);
        }
        #endregion

        #region Notifications Handlers
        /// <summary>
        /// The base handler only reloads the current culture used by IsWaitingAsync; overrides can
        /// add to it.
        /// </summary>
        protected virtual async Task OnConfigurationsChangedAsync(NotificationConfigurationsChangedMessage arg)
        {
            _currentCulture = await GeneralConfiguration.GetCurrentCultureAsync();
        }
        #endregion

        #region Service virtual methos
        /// <summary>
        /// The default hooks from here on return neutral values (empty text, false, completed
        /// tasks), so a subclass overrides only what its service type needs.
        /// </summary>
        public virtual string GetCompletionTriesFormatted(ServiceEntity service)
        {
            return "";
        }

        internal virtual Task ChangeFinalizedStateAsync(ServiceExecution execution, string notes)
        {
            return Task.FromResult(true);
        }

        public virtual Task<bool> AllowsGeofence(ServiceEntity service)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Combines the subclass-chosen parameter with the parameters factory; 0 is passed to
        /// GetParamAsync together with the parameter.
        /// </summary>
        public async Task<int> GetGeofenceRadiusAsync(ServiceEntity service)
        {
            var parameter = GetGeofenceRadiusParameter();
            return await ParametersManagerFactory.GetParamAsync(parameter, 0);
        }

        public virtual Task ServiceDeletedAsync(ServiceEntity service)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Builds one unassignment upload operation per service and queues them all with a single
        /// AddListOfOperationsAsync call after the loop. If building any operation throws, nothing
        /// from the batch is queued. An empty list still reaches the call with no operations.
        /// </summary>
        public static async Task ServicesDeletedAsync(List<ServiceEntity> services)
        {
            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            foreach (var service in services)
            {
                // Delivery types are reported as an unassigned service and everything else as an
                // unassigned picking, so exactly one of the two blocks below runs for each
                // service.
                var operationType = service.IsDeliveryType()
                        ? OperationTypeEnum.MobileOperationServiceUnassigned
                        : OperationTypeEnum.MobileOperationUnassignedPicking;

                UploadOperation uploadOperation = null;
                if (operationType == OperationTypeEnum.MobileOperationServiceUnassigned)
                {
                    var modelForMobileOperation = new MobileOperationServiceUnassignedModel
                    {
                        ServiceNumber = service.Number,
                        Guid = service.RecordUID.ToString(),
                        ServiceType = MobileOperationsAuxiliaryMethods.GetServiceType(service.ServiceType),
                        Messenger = service.AssignedMessengerID,
                        Franchise = service.AssignedFranchiseID
                    };
                    // Each operation gets a freshly generated Guid as its identifier.
                    uploadOperation = await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, modelForMobileOperation, Guid.NewGuid());
                }
                if (operationType == OperationTypeEnum.MobileOperationUnassignedPicking)
                {
                    // The picking model carries the fixed service type code "R" instead of the
                    // mapped type used for deliveries.
                    var modelForMobileOperation = new MobileOperationUnassignedPickingModel
                    {
                        ServiceNumber = service.Number,
                        Franchise = service.AssignedFranchiseID,
                        Guid = service.RecordUID.ToString(),
                        Messenger = service.AssignedMessengerID,
                        ServiceType = "R"
                    };
                    uploadOperation = await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, modelForMobileOperation, Guid.NewGuid());
                }

                // Set after creation for both branches: Details and AuxId both carry the service
                // number, and Information carries the assigned messenger.
                uploadOperation.Details = service.Number;
                uploadOperation.Information = service.AssignedMessengerID;
                uploadOperation.AuxId = service.Number;

                operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperation));
            }
            // One batch call queues every operation built in the loop.
            await MobileOperationsList.Instance.AddListOfOperationsAsync(operations);
        }

        public virtual Task<bool> MustNotifyChangeFromFranchiseAsync(ServiceEntity localService, ServiceEntity updatedService)
        {
            return Task.FromResult(false);
        }

        public virtual Task<bool> MustNotifyChangeFromFranchiseAsync(ServiceEntity service)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// True when either the up-to-date state or the final state differs between the stored and
        /// the incoming copy; changes to any other field leave the route stop valid.
        /// </summary>
        public bool MustInvalidateRouteStop(ServiceEntity localService, ServiceEntity updatedService)
        {
            return localService.UpToDateState != updatedService.UpToDateState ||
                localService.FinalState != updatedService.FinalState;
        }

        /// <summary>
        /// Queues a received operation for each synced service and, where allowed, geolocates it.
        /// Geolocation runs one service at a time inside the loop, while the operations are added
        /// in one batch at the end.
        /// </summary>
        public static async Task ServicesReceivedAsync(List<ServiceEntity> services)
        {
            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            // The profile parameter is loaded once per batch. Convert.ToBoolean turns a missing
            // parameter (null value) into false, which disables the address auto-fix.
            ProfileParameter allowAutoFixAddressesParameter = await (await Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>().LoadAndGetInstanceAsync()).GetParameterAsync(ProfileParameterEnum.AllowAutoFixAddresses);
            bool allowAutoFixAddresses = Convert.ToBoolean(allowAutoFixAddressesParameter?.Value);
            IGpsLocationManagement gpsLocationManager = Mvx.IoCProvider.Resolve<IGpsLocationManagement>();
            foreach (var service in services)
            {
                // Assignment here depends only on the messenger id matching the logged user;
                // unlike IsAssignedToCurrentUser, the franchise is not compared.
                var assigned = service.UpToDateMessengerID == LoggedUser.User.UserID;
                // Two choices give four operation types: delivery or picking, each documented when
                // assigned and unassigned-received otherwise. Example: a picking whose messenger
                // is another user maps to MobileOperationUnassignedPickingReceived.
                var operationType = service.IsDeliveryType()
                        ? assigned ? OperationTypeEnum.MobileOperationDocumentedDelivery : OperationTypeEnum.MobileOperationUnassignedDeliveryReceived
                        : assigned ? OperationTypeEnum.MobileOperationDocumentedPicking : OperationTypeEnum.MobileOperationUnassignedPickingReceived;

                // The cases differ only in the empty model type passed to the factory; every
                // operation gets a new Guid and the current local time.
                switch (operationType)
                {
                    case OperationTypeEnum.MobileOperationDocumentedDelivery:
                        var uploadOperationServiceReceived = await MobileOperationsFactory
                            .GetMobileOperationLogic(service, operationType, new MobileOperationDocumentedDeliveryModel(), Guid.NewGuid(), DateTime.Now)
                            .GetUploadOperationAsync();
                        operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperationServiceReceived));
                        break;
                    case OperationTypeEnum.MobileOperationUnassignedDeliveryReceived:
                        var uploadOperationServiceReceivedUnassigned = await MobileOperationsFactory
                            .GetMobileOperationLogic(service, operationType, new MobileOperationUnassignedDeliveryReceivedModel(), Guid.NewGuid(), DateTime.Now)
                            .GetUploadOperationAsync();
                        operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperationServiceReceivedUnassigned));
                        break;
                    case OperationTypeEnum.MobileOperationDocumentedPicking:
                        var uploadOperationPickingReceived = await MobileOperationsFactory
                              .GetMobileOperationLogic(service, operationType, new MobileOperationDocumentedPickingModel(), Guid.NewGuid(), DateTime.Now)
                              .GetUploadOperationAsync();
                        operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperationPickingReceived));
                        break;
                    case OperationTypeEnum.MobileOperationUnassignedPickingReceived:
                        var uploadOperationPickingReceivedUnassigned = await MobileOperationsFactory
                              .GetMobileOperationLogic(service, operationType, new MobileOperationUnassignedPickingReceivedModel(), Guid.NewGuid(), DateTime.Now)
                              .GetUploadOperationAsync();
                        operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperationPickingReceivedUnassigned));
                        break;
                }
                // Geolocation runs only when all of these hold: the service has no GPS data, the
                // profile allows auto-fixing, the service is assigned to this user, and its last
                // change did not come from an officer.
                if (!service.HasGpsLocation && allowAutoFixAddresses)
                {
                    if (assigned && service.LastChangeSource != LastChangeSourceEnum.Officer)
                    {
                        await gpsLocationManager.ExecuteGeoLocationAsync(service);
                    }
                }
            }
            // All received operations are queued together after every service has been processed,
            // including any geolocation calls.
            await MobileOperationsList.Instance.AddListOfOperationsAsync(operations);
        }

        /// <summary>
        /// Unless ignoreServiceState is set, finalized and unknown services never count as
        /// assigned. Otherwise both the franchise (against the user's StoreID) and the messenger
        /// (against UserID) must match.
        /// </summary>
        public bool IsAssignedToCurrentUser(ServiceEntity service, bool ignoreServiceState = false)
        {
            if (!ignoreServiceState)
            {
                if (service.UpToDateState == ServiceStateTypeEnum.Finalized || service.UpToDateState == ServiceStateTypeEnum.Unknown)
                {
                    return false;
                }
            }
            if (service.UpToDateFranchiseID != LoggedUser.User.StoreID || service.UpToDateMessengerID != LoggedUser.User.UserID)
            {
                return false;
            }
            return true;
        }

        public virtual bool CanBeAssigned(ServiceEntity service)
        {
            return false;
        }

        /// <summary>
        /// A non-empty PreviousFranchiseID is the only signal used that the service's franchise was
        /// corrected.
        /// </summary>
        public bool HasCorrectedFranchise(ServiceEntity service)
        {
            return !string.IsNullOrEmpty(service.PreviousFranchiseID);
        }

        public virtual bool CanRejectOffers(ServiceEntity serviceEntity)
        {
            return false;
        }

        /// <summary>
        /// Builds the finalize payload from three inputs: the user's execution input
        /// (operationExecution), the per-service execution data (executionInfo) and the stored
        /// service. It awaits the service's state text for the signature filename and the return
        /// decision from ProcessExecutionReturnsAsync.
        /// </summary>
        internal virtual async Task<MobileOperationFinalizeServiceModel> GetExecutionParamsAsync(OperationExecution operationExecution,
           ServiceExecution executionInfo, ServiceEntity service)
        {
            // VatNumber is sent only for maritime commission services. NoOffers is the literal
            // text "null" when offers are not allowed, and otherwise the bool's text ("True" or
            // "False").
            var mobileOperationFinalizeServiceModel = new MobileOperationFinalizeServiceModel
            {
                VatNumber = service.CommitionType == ServiceCommitionTypeEnum.Maritime ? operationExecution.ServiceAmountsVat : "",
                SignerVatNumber = operationExecution.AcknowledgedByVat,
                SignType = operationExecution.SignatureType.GetCode(),
                ServiceSatisfaction = Convert.ToInt32(operationExecution.Satisfaction),
                ServiceNumber = service.Number,
                Notes = operationExecution.Notes,
                SignerVatNumberValidated = operationExecution.VatValidated,
                NumberPictures = operationExecution.Photos.Count,
                VolumesProcessed = service.UpToDateDeliveredVolumes,
                ShippingCostPaid = executionInfo.ShippingCostPaid,
                PickType = executionInfo.PickType.GetIntValue(),
                NoOffers = operationExecution.AllowOffers ? operationExecution.DoNotWantOffers.ToString() : "null",
                ServiceType = MobileOperationsAuxiliaryMethods.GetServiceType(executionInfo.ServiceType),
                ParentServiceNumber = operationExecution.ParentServiceNumber
            };
            // Email is assigned only when non-empty; otherwise the model keeps its initial value.
            if (!string.IsNullOrEmpty(operationExecution.Email))
            {
                mobileOperationFinalizeServiceModel.Email = operationExecution.Email;
            }

            mobileOperationFinalizeServiceModel.SignerName = operationExecution.AcknowledgedBy;

            // The signature image name is derived from the service number, execution date,
            // signature id and the service's state text for filenames.
            mobileOperationFinalizeServiceModel.SignImage = PathManager.GetImageFilename(service.Number, operationExecution.Date, operationExecution.SignatureID,
                await service.GetCurrentStateForFilenameAsync());
            mobileOperationFinalizeServiceModel.Reembursement = executionInfo.Reembursement;
            mobileOperationFinalizeServiceModel.ShippingCost = executionInfo.ShippingCost;
            mobileOperationFinalizeServiceModel.Amount = executionInfo.ServiceAmount;
            mobileOperationFinalizeServiceModel.ReceiverType = operationExecution.ReceiverType;
            mobileOperationFinalizeServiceModel.Volumes = executionInfo.GetVolumesForSerialization();
            // A null or empty OrderID is normalised to an empty string.
            mobileOperationFinalizeServiceModel.OrderId = string.IsNullOrEmpty(operationExecution.PaymentInfo.OrderID) ? "" : operationExecution.PaymentInfo.OrderID;
            mobileOperationFinalizeServiceModel.PaymentType = operationExecution.PaymentInfo.SelectedPaymentType.GetStringVal();
            // PickedReturn and ReturnNumber are set only when a return had to be asked. Authorized
            // gives PickedReturn 1 plus the return number; NotAuthorized gives 0 and no number.
            // The dictionary lookup cannot miss, because Authorized means PickedReturns contained
            // this service number.
            var unconfirmedServicesReturn = await ProcessExecutionReturnsAsync(service, operationExecution);
            if (unconfirmedServicesReturn != UnconfirmedServicesReturnEnum.NotNecessary)
            {
                mobileOperationFinalizeServiceModel.PickedReturn = Convert.ToInt32(unconfirmedServicesReturn == UnconfirmedServicesReturnEnum.Authorized);
                if (unconfirmedServicesReturn == UnconfirmedServicesReturnEnum.Authorized)
                {
                    mobileOperationFinalizeServiceModel.ReturnNumber = operationExecution.PickedReturns[service.Number];
                }
            }

            // The capture list is encoded as entries ending in '$'. A taken photo becomes
            // "capture,type", plus ",1" when optional, and an optional capture with no photo
            // becomes "capture,,0". Required captures without a photo are left out. Example: a
            // photo of type T for capture A, then untaken optional B, gives "A,T$B,,0$". The field
            // is set only when at least one entry was produced.
            if (operationExecution.DocumentPhotos != null)
            {
                string documentCaptures = "";
                foreach (AssistantCapture item in operationExecution.DocumentCaptures)
                {
                    CapturePhoto documentCapture = operationExecution.DocumentPhotos?.FirstOrDefault(d => d.Capture == item.Capture);
                    if (documentCapture != null)
                    {
                        string str2 = $"{documentCapture.Capture},{documentCapture.SelectedCaptureType}{(documentCapture.Optional ? ",1" : "")}$";
                        documentCaptures += str2;
                    }
                    else if (item.Optional)
                    {
                        string str3 = $"{item.Capture},,0$";
                        documentCaptures += str3;
                    }
                }
                if (!string.IsNullOrEmpty(documentCaptures))
                {
                    mobileOperationFinalizeServiceModel.DocumentCaptures = documentCaptures;
                }
            }

            // With an Additional signature, the user's selected point corner is replaced by the
            // one GetCitiboxExecutionPointCorner picks from the execution-specific point corner
            // states; otherwise the selection is kept. All four point fields are null when no
            // point corner results.
            var selectedPointCorner = operationExecution.SelectedPointCorner;
            if (operationExecution.SignatureType == SignatureCaptureTypeEnum.Additional)
            {
                var pointCornerStates = await Mvx.IoCProvider.Resolve<IPointCornerStatesList>().GetAllPointCornerStatesAsync();
                var pointCorners = await Mvx.IoCProvider.Resolve<IPointCornersList>().GetPointCornersAsync();
                var executionPointCorners = await PointCornerStatesService.GetPointCornerStatesForExecutionAsync(operationExecution.IsDeliveryType(), operationExecution.IsPartialDelivery(), pointCornerStates, pointCorners);
                selectedPointCorner = PointCornerStatesService.GetCitiboxExecutionPointCorner(executionPointCorners);
            }
            mobileOperationFinalizeServiceModel.PointCodeOperation = selectedPointCorner?.Code;
            mobileOperationFinalizeServiceModel.PointTypeOperation = selectedPointCorner?.Type;
            mobileOperationFinalizeServiceModel.PointNameOperation = selectedPointCorner?.Name;
            // Partial deliveries report the point corner's partial-service G3 code instead of its
            // regular G3 code.
            mobileOperationFinalizeServiceModel.G3code = executionInfo.PartialDelivery ? selectedPointCorner?.PartialServiceG3Code : selectedPointCorner?.G3Code;

            return mobileOperationFinalizeServiceModel;
        }

        /// <summary>
        /// The default ignores both arguments and always returns the V2 finalize operation type.
        /// </summary>
        internal virtual OperationTypeEnum GetCompletedOperationType(ExecutionModeEnum executionMode, bool partial)
        {
            return OperationTypeEnum.MobileOperationFinalizeServiceV2;
        }

        /// <summary>
        /// Returns NotNecessary unless the return type in MustPickReturn requires asking. In that
        /// case it returns Authorized when the user picked a return for this service number and
        /// NotAuthorized otherwise.
        /// </summary>
        public async Task<UnconfirmedServicesReturnEnum> ProcessExecutionReturnsAsync(ServiceEntity service, OperationExecution execution)
        {
            var unconfirmedServicesReturn = UnconfirmedServicesReturnEnum.NotNecessary;
            if (await ServiceReturnTypesFactory.MustAskReturnAsync(service.MustPickReturn))
            {
                var hasReturn = execution.PickedReturns.ContainsKey(service.Number);
                unconfirmedServicesReturn = hasReturn ? UnconfirmedServicesReturnEnum.Authorized : UnconfirmedServicesReturnEnum.NotAuthorized;
            }
            return unconfirmedServicesReturn;
        }

        public virtual Task<bool> ProcessUnconfirmedServicesAsync(ServiceEntity service, OperationExecution execution, UnconfirmedServicesReturnEnum unconfirmedServicesReturn)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Records an issue for every service in issueInfo.Services, in this order. First it
        /// verifies the photo files and returns MissingImageFiles early if any are gone. Next it
        /// saves the images, then for each service builds an add-issue upload operation and stores
        /// a local change. Finally it queues all operations with one timestamp, invalidates the
        /// affected route stops and clears the execution's anomaly photos.
        /// </summary>
        public async Task<FinishExecutionResultEnum> RegisterIssueAsync(ServiceEntity parentService, IssueSave issueInfo,
            Dictionary<string, AnomalyItemOutput> detailItemsValues, string volumesAnomalyParameter, string volumeId = "")
        {
            if (await CheckForMissingPhotoFilesAsync(issueInfo))
            {
                return FinishExecutionResultEnum.MissingImageFiles;
            }
            var allServices = await AllServices.Instance;
            await FileUploadList.Instance;
            var serviceLocalChangesFactory = await ServicesLocalChangesFactory.LoadAndGetInstanceAsync();
            issueInfo.Issue.ParentServiceNumber = parentService.Number;
            // Gives each affected service number a new Guid. The map is passed to
            // SaveIssueImagesAsync, and each key later becomes the identifier of that service's
            // upload operation.
            var updatedServices = allServices.GetServices(issueInfo.Services.Select(s => s.ServiceNumber).ToList())
                .ToDictionary(k => Guid.NewGuid(), v => v.Number);
            var finishServiceIssueResult = FinishExecutionResultEnum.Completed;
            var currentTime = DateTime.Now.GetCurrentDateTime();
            var execution = CurrentExecution.Instance;
            // The signature counts as a proof image only when the issue has proof and the
            // execution holds a signature; it then adds one to NumberOfPictures and sets SignType.
            var hasSignature = issueInfo.HasProof && execution.HasSignature;
            var filesResult = await ServiceImages.SaveIssueImagesAsync(issueInfo, currentTime, updatedServices, hasSignature);
            // Any full or partial image save error adds ImageSaveError to the result while keeping
            // Completed, so the issue is still reported as recorded.
            if (filesResult.Result.Has(ImageSaveEnum.AllError) || filesResult.Result.Has(ImageSaveEnum.PartialError))
            {
                finishServiceIssueResult = finishServiceIssueResult | FinishExecutionResultEnum.ImageSaveError | FinishExecutionResultEnum.Completed;
            }
            var operationType = parentService.IsDeliveryType() ? OperationTypeEnum.MobileOperationFinalizeIssue : OperationTypeEnum.MobileOperationFinalizeIssuePicking;
            // The issue code is a G3 code. Its state supplies StateType for the payload and is
            // stored in each local change.
            var issueState = await Mvx.IoCProvider.Resolve<IStatesList>().GetStateByG3CodeAsync(issueInfo.Issue.IssueCode);
            var uploadOperations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            foreach (var issueService in issueInfo.Services)
            {
                var service = await allServices.GetServiceAsync(issueService.ServiceNumber);
                // Looks up the Guid assigned to this service number above; First throws if the
                // number was not among the services found when the map was built.
                var updatedServiceKey = updatedServices.First(o => o.Value == issueService.ServiceNumber).Key;
                var volumes = issueInfo.GetVolumes(service);
                var model = new MobileOperationAddIssueModel
                {
                    G3code = issueInfo.Issue.IssueCode,
                    SignType = issueInfo.HasProof && execution.HasSignature ? execution.Execution.SignatureType.GetCode() : "",
                    NumberOfPictures = issueInfo.Issue.NumberOfPictures + Convert.ToInt32(hasSignature),
                    ParentServiceNumber = issueInfo.Issue.ParentServiceNumber,
                    PickType = Convert.ToInt32(issueService.PickType),
                    SavedImages = filesResult.Result.GetImageSaveGlobalResult(ImageSaveEnum.Ok),
                    ImagesFileNames = filesResult.FileNames,
                    Volumes = volumes.GetBytes(),
                    AnomalyValues = detailItemsValues.ToDictionary(k => k.Key, v => v.Value.Output),
                    StateType = issueState.StateType.GetStringVal(),
                    PointCodeOperation = issueInfo.PointCodeOperation,
                    PointTypeOperation = issueInfo.PointTypeOperation,
                    ServiceType = MobileOperationsAuxiliaryMethods.GetServiceType(service.ServiceType)
                };
                // When an anomaly parameter name is given, this service's execution volumes are
                // serialized and sent both as raw bytes and as a hex anomaly value.
                // BitConverter.ToString writes dash-separated byte pairs, so bytes 0x01, 0xAB
                // become "0x01-AB". Add throws if detailItemsValues already holds that key.
                if (!string.IsNullOrEmpty(volumesAnomalyParameter))
                {
                    byte[] msg = execution.Execution.ServicesExecution[issueService.ServiceNumber].GetVolumesForSerialization();
                    StringBuilder str = (new StringBuilder("0x")).Append(BitConverter.ToString(msg));

                    string volumeStr = str.ToString();
                    model.AnomalyValues.Add(volumesAnomalyParameter, volumeStr);
                    model.Volumes = msg;
                }
                // A single volumeId, when given, overrides any Volumes set above with the info
                // built from that id.
                if (!string.IsNullOrEmpty(volumeId))
                {
                    List<string> volumeIds = new List<string> { volumeId };
                    model.Volumes = VolumesManagementBase.GetVolumesInfoFromIds(volumeIds);
                }
                var uploadOperation = await MobileOperationsFactory.GetMobileOperationLogic(service, operationType, model, updatedServiceKey, currentTime).GetUploadOperationAsync();
                uploadOperations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperation));
                // Notes for the local change come from the output of the "Notes" anomaly item, or
                // are empty when that item is absent; a null output gives null.
                string notes = detailItemsValues.Any(s => s.Key == "Notes") ? detailItemsValues.First(s => s.Key == "Notes").Value?.Output?.ToString() : "";
                await serviceLocalChangesFactory.AddServiceIssueAsync(service.Number, issueState, notes, volumes, LoggedUser.User.UserID, allServices);
            }

            // All operations share currentTime, the same timestamp used when saving the images and
            // building each operation.
            await MobileOperationsList.Instance.AddListOfOperationsAsync(uploadOperations, currentTime);

            // Route stops are invalidated for every service in the issue, not only the parent.
            await RoutePlanner.InvalidateRouteStopsAsync(issueInfo.Services.Select(s => s.ServiceNumber), true);
            // Anomaly photos are cleared only after queuing and route invalidation succeed; an
            // exception earlier leaves them in place.
            CurrentExecution.Instance.Execution.AnomalyPhotos.SafeClear();
            return finishServiceIssueResult;
        }

        /// <summary>
        /// Returns true when any listed photo file no longer exists in private storage. Missing
        /// entries are removed from the current execution, which is then persisted, so a retry
        /// after MissingImageFiles works only with photos still on disk.
        /// </summary>
        private async Task<bool> CheckForMissingPhotoFilesAsync(IssueSave issueInfo)
        {
            List<PhotoInfo> photosToRemove = new List<PhotoInfo>();
            foreach (PhotoInfo item in issueInfo.Issue.PhotoList)
            {
                if (!(await StorageManager.FileExistsAsync(StorageLocation.Private, item.Path)))
                {
                    photosToRemove.Add(item);
                }
            }
            if (photosToRemove.Any())
            {
                CurrentExecution.Instance.RemoveMissingPhotos(photosToRemove);
                await CurrentExecution.Instance.SerializeAsync();
            }

            return photosToRemove.Any();
        }
        #endregion

        #region Auxiliary Methods
        /// <summary>
        /// True when every volume of the execution's parent is in the subclass's finalized state;
        /// an empty volume list gives true, as All does on an empty sequence.
        /// </summary>
        protected async Task<bool> CheckVolumesFinalizedAsync(ServiceExecution execution)
        {
            return execution.Parent.VolumesList.All(v => v.GetState() == GetFinalizedState());
        }

        /// <summary>
        /// The signer-name helpers return the string values of fixed SignerNameEnum members.
        /// </summary>
        public string GetMailSignerName()
        {
            return SignerNameEnum.EnvelopeValidator.GetStringVal();
        }

        public string GetNoSignatureSignerName()
        {
            return SignerNameEnum.NotSign.GetStringVal();
        }

        public string GetCitiBoxSignerName()
        {
            return SignerNameEnum.CitiBox.GetStringVal();
        }

        /// <summary>
        /// Overdue applies only to services with a time limit that are assigned to this messenger,
        /// and a limit at exactly 00:00 means no deadline. For a 1901 limit, only the time of day
        /// counts, and only on a day after creation. Example: interval 30, limit 14:00 and now
        /// 13:40 give 14:10 &gt;= 14:00, so the service is due. Other limits compare the full date.
        /// Only deliveries in Incident and pickups in TempIncident can be overdue.
        /// </summary>
        public bool IsOverdueService(ServiceEntity service, DateTime currentTime)
        {
            if (string.IsNullOrEmpty(service.TimeLimit) || service.AssignedMessengerID != LoggedUser.User.UserID)
            {
                return false;
            }

            // ParseExact throws FormatException if TimeLimit does not match
            // ServiceEntity.TimeLimitFormat.
            DateTime endTime = DateTime.ParseExact(service.TimeLimit, ServiceEntity.TimeLimitFormat, CultureInfo.CurrentCulture);
            if (endTime.Hour == 0 && endTime.Minute == 0)
            {
                return false;
            }

            double num = GetServiceDueInterval();
            bool flag = (endTime.Year == DefaultTimeLimit.Year) ? (currentTime.Date > service.CreatedOn.Date && currentTime.AddMinutes(num).TimeOfDay >= endTime.TimeOfDay) : (currentTime.AddMinutes(num) >= endTime);

            switch (service.ServiceType)
            {
                case ServiceTypeEnum.Delivery:
                    return service.UpToDateState == ServiceStateTypeEnum.Incident && flag;
                case ServiceTypeEnum.Pickup:
                    return service.UpToDateState == ServiceStateTypeEnum.TempIncident && flag;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The reopened state applies only to non-documented deliveries whose final state equals
        /// AssignmentTypeBase.ReopenedState.
        /// </summary>
        public bool IsInReopenedState(ServiceEntity service)
        {
            return service.FinalState == AssignmentTypeBase.ReopenedState &&
                service.ServiceType == ServiceTypeEnum.NonDocDelivery;
        }

        /// <summary>
        /// A local copy may be replaced unless it is reopened; a reopened copy is replaced only
        /// when the incoming copy is assigned to the current user.
        /// </summary>
        public bool IsUpdatable(ServiceEntity localService, ServiceEntity updatedService)
        {
            return !localService.IsInReopenedState() || updatedService.IsAssignedToCurrentUser();
        }

        /// <summary>
        /// Counts as new or updated when it came from a new assignment, or when the last changer
        /// (trimmed franchise followed by trimmed user) differs from the logged username. Example:
        /// franchise "F1" and user "u2" give "F1u2", which must equal Username exactly to count as
        /// the user's own change.
        /// </summary>
        public bool IsNewOrUpdated(ServiceEntity service)
        {
            string whoChanged = service.LastChangeSourceFranchise.TrimOrEmpty() + service.LastChangeSourceUser.TrimOrEmpty();
            return service.LastChangeSource == LastChangeSourceEnum.NewAssignment || whoChanged != LoggedUser.User.Username;
        }

        /// <summary>
        /// Picks the state name by priority: first the service's own G3Code if known, then the
        /// issue type of a stored local change, then the service's FinalState. It returns empty
        /// when none match, and a local change without an issue type falls through to FinalState.
        /// </summary>
        protected async Task<string> GetCurrentStateAsync(ServiceEntity service, IEnumerable<States> allStates)
        {
            if (!string.IsNullOrEmpty(service.G3Code) && allStates.Any(s => s.G3Code == service.G3Code))
            {
                return allStates.First(s => s.G3Code == service.G3Code).Name;
            }
            else if (await ServicesLocalChangesFactory.ChangeExistsAsync(service.Number))
            {
                var localChange = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);
                if (!string.IsNullOrEmpty(localChange.IssueTypeId))
                {
                    return allStates.FirstOrDefault(s => s.G3Code == localChange.IssueTypeId).Name;
                }
            }
            var state = allStates.FirstOrDefault(s => s.G3Code == service.FinalState);
            return state?.Name ?? "";
        }

        /// <summary>
        /// For deleted or confirmed services, the filename uses the local issue's G2 code when one
        /// exists, or else the Result of the final state (empty if unknown). Any other state uses
        /// UpToDateState's string value.
        /// </summary>
        public async Task<string> GetCurrentStateForFileNameAsync(ServiceEntity service)
        {
            var allStates = Mvx.IoCProvider.Resolve<IStatesList>();
            var currentState = service.UpToDateState.GetStringVal();
            if (service.UpToDateState == ServiceStateTypeEnum.Deleted || service.UpToDateState == ServiceStateTypeEnum.Confirmed)
            {
                if (await ServicesLocalChangesFactory.ChangeExistsAsync(service.Number))
                {
                    var localChange = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);
                    if (!string.IsNullOrEmpty(localChange.IssueTypeId))
                    {
                        var openType = await allStates.GetStateByG3CodeAsync(localChange.IssueTypeId);
                        return openType.G2Code;
                    }
                }

                var state = await allStates.GetStateByG3CodeAsync(service.FinalState);
                return state?.Result ?? "";
            }
            return currentState;
        }

        /// <summary>
        /// A service needs assignment whenever its messenger differs from the logged user,
        /// regardless of franchise or state.
        /// </summary>
        public bool MustBeAssigned(ServiceEntity service)
        {
            return service.UpToDateMessengerID != LoggedUser.User.UserID;
        }

        /// <summary>
        /// A null service counts as not finalized, because the null-conditional yields null and
        /// never equals the finalized state.
        /// </summary>
        public bool IsFinalized(ServiceEntity service)
        {
            return service?.UpToDateState == GetFinalizedState();
        }

        public bool IsDeleted(ServiceEntity service)
        {
            if (service == null)
            {
                return false;
            }
            else
            {
                return service.UpToDateState == ServiceStateTypeEnum.Deleted;
            }
        }

        /// <summary>
        /// A deleted or confirmed service is waiting when its local issue state has a parameter in
        /// the current culture whose Settings contain type=behaviour and Function=KeepSelected,
        /// matched case-insensitively. Example: Settings "type=Behaviour;Function=KeepSelected"
        /// gives true. Every other path returns false.
        /// </summary>
        public async Task<bool> IsWaitingAsync(ServiceEntity service, IEnumerable<States> allStates, IEnumerable<StateParameters> allStateParameters)
        {
            if (service.UpToDateState == ServiceStateTypeEnum.Deleted || service.UpToDateState == ServiceStateTypeEnum.Confirmed)
            {
                if (await ServicesLocalChangesFactory.ChangeExistsAsync(service.Number))
                {
                    var localChange = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);
                    if (!string.IsNullOrEmpty(localChange.IssueTypeId))
                    {
                        var issueState = allStates.FirstOrDefault(s => s.G3Code == localChange.IssueTypeId);
                        if (issueState != null)
                        {
                            // Parameters is a ';'-separated list of ids, compared as text with
                            // each StateParameters.Id; the language match is a lowercase substring
                            // test against the current culture.
                            var parameterIds = issueState.Parameters.Split(';').ToList();
                            if (parameterIds.Count() > 0)
                            {
                                foreach (var p in parameterIds)
                                {
                                    var parameter = allStateParameters.FirstOrDefault(a => a.Id.ToString() == p && a.Language.ToLower().Contains(_currentCulture.ToLower()));
                                    if (parameter != null)
                                    {
                                        // Settings is parsed as ';'-separated key=value pairs.
                                        // Items without exactly one '=' are skipped, and a
                                        // repeated key keeps its last value.
                                        var behaviorsList = parameter.Settings?.Split(';').ToList() ?? new List<string>();
                                        var behavior = new Dictionary<string, string>();
                                        foreach (var b in behaviorsList)
                                        {
                                            var values = b.Split('=').ToList();
                                            if (values != null && values.Count() == 2)
                                                behavior[values[0]] = values[1];
                                        }
                                        if (behavior != null && behavior.Count() > 0)
                                        {
                                            if (behavior.Any(k => k.Key.ToLower() == SETTING_TYPE_KEY))
                                            {
                                                if ((behavior.First(k => k.Key.ToLower() == SETTING_TYPE_KEY).Value.ToLower() == ANOMALY_TYPE_BEHAVIOUR.ToLower()))
                                                {
                                                    if (behavior.Any(k => k.Key.ToLower() == BEHAVIOUR_FUNCTION.ToLower()))
                                                    {
                                                        // Returns from the first matching parameter that
                                                        // declares a behaviour type and a Function, even
                                                        // when the function is not KeepSelected; later
                                                        // parameters are not examined.
                                                        return behavior.First(k => k.Key.ToLower() == BEHAVIOUR_FUNCTION.ToLower()).Value.ToLower() == BEHAVIOUR_CONST_KEEPSELECTED.ToLower();
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the service code lowercased and trimmed, or ServiceCodeDefaultValue when the
        /// code is blank.
        /// </summary>
        public virtual async Task<string> GetDetailMainInfoImageIdAsync(ServiceEntity service)
        {
            return string.IsNullOrWhiteSpace(service.ServiceCode) ? ServiceCodeDefaultValue : service.ServiceCode.ToLower().Trim();
        }

        /// <summary>
        /// Empty unless the subclass reports a point corner. The name is looked up by code and type
        /// within the supplied list and placed into a delivery- or picking-specific localized
        /// template.
        /// </summary>
        private async Task<string> GetPointCornerDetailInfoAsync(ServiceEntity service, IEnumerable<PointCorner> pointCorners)
        {
            var pointCornerInfo = "";
            if (HasPointCorner(service))
            {
                var resourceKey = service.IsDeliveryType() ? "Label_Item_ServiceDetails_Delivery_PointCornerInfo_Template" : "Label_Item_ServiceDetails_Picking_PointCornerInfo_Template";
                var pointCornersList = Mvx.IoCProvider.Resolve<IPointCornersList>();
                string pointCornerCode = GetPointCornerCode(service);
                string pointCornerType = GetPointCornerType(service);
                string pointCornerName = await pointCornersList.GetPointCornerNameAsync(pointCornerCode, pointCornerType, pointCorners);
                pointCornerInfo = TextSource.GetText(resourceKey).SafeFormatTemplate(pointCornerName);
            }
            return pointCornerInfo;
        }

        /// <summary>
        /// Builds the main detail block in four lines. Line one is category / type; line two is
        /// point corner info, state, issue notes, then the date label and creation date as
        /// dd/MM/yyyy; line three is the collect type; line four is the reimbursement. Placeholders
        /// {0} to {7} take param1 to param8, and {8} takes the point corner text.
        /// </summary>
        public virtual async Task<string> GetDetailMainInfoAsync(ServiceEntity service, bool online, IEnumerable<PointCorner> pointCorners, IEnumerable<States> states)
        {
            var serviceCategoryList = await ServiceCategoryListFactory.LoadAndGetInstanceAsync();
            var serviceCategories = await ServiceTypeCategoryList.Instance;

            var plantilla = "{0} / {1}" + Environment.NewLine + "{8}{2}{3}{7} {4:dd/MM/yyyy}" + Environment.NewLine + "{5}" + Environment.NewLine + "{6}";
            // ContainsKey guards both lookups, so an unknown code yields an empty name instead of
            // a missing-key error.
            var param1 = serviceCategoryList.ContainsKey(service.ServiceCode) ? serviceCategoryList[service.ServiceCode].Name : "";
            var param2 = serviceCategories.ContainsKey(service.ServiceTypeCode) ? serviceCategories[service.ServiceTypeCode].Name : "";
            var currentState = await GetCurrentStateAsync(service, states);
            var param3 = currentState.AddCrIfNotEmpty();
            var param4withEmpty = await service.GetIssueNotesAsync();
            var param4 = param4withEmpty.AddCrIfNotEmpty();
            var param5 = service.CreatedOn;
            var param6 = service.GetFormattedCollectType();
            var param7withEmpty = service.GetFormattedReembursement() ?? "";
            var param7 = param7withEmpty.AddCrIfNotEmpty();
            var param8 = TextSource.GetText("Label_Item_ServiceDetails_Main_ServiceDate");
            var pointCornerInfo = await GetPointCornerDetailInfoAsync(service, pointCorners);
            return string.Format(plantilla, param1, param2, param3, param4, param5, param6, param7, param8, pointCornerInfo.AddCrIfNotEmpty());
        }

        /// <summary>
        /// Each non-empty field gets a trailing line break through AddCrIfNotEmpty, so blank fields
        /// leave no empty lines, and the subscriber number comes last without one. Deliveries show
        /// the delivery time slot; pickings show the picking slot.
        /// </summary>
        public Task<string> GetDetailSourceAsync(ServiceEntity service, bool online)
        {
            var timeSlot = service.IsDeliveryType() ? GetFormattedDeliveryTimeSlot(service) : GetFormattedPickingTimeSlot(service);
            var plantilla = "{0}{1}{2}{3}{4}{5}{6}{7}";

            var param1 = service.GetDestinationDepartment().TrimOrEmpty().AddCrIfNotEmpty();
            var param2 = service.CustomerAddressStreet.TrimOrEmpty().AddCrIfNotEmpty();
            var parame3 = service.CustomerAddressLocation.TrimOrEmpty().AddCrIfNotEmpty();
            var param4 = string.Format("{0} {1}", service.CustomerAddressZipcode, service.CustomerAddressState).TrimOrEmpty().AddCrIfNotEmpty();
            var param5 = service.CustomerPhone.TrimOrEmpty().AddCrIfNotEmpty();
            var param6 = timeSlot.TrimOrEmpty().AddCrIfNotEmpty();
            var param7 = service.GetNotes().TrimOrEmpty().AddCrIfNotEmpty();
            var param8 = GetPrimaryFormattedSubscriberNumber(service).TrimOrEmpty();

            return Task.FromResult(string.Format(plantilla, param1, param2, parame3, param4, param5, param6, param7, param8));
        }

        /// <summary>
        /// Returns "Customer, Contact", or just the customer name when the contact is blank.
        /// </summary>
        public string GetFormattedDetailSourceCustomerName(ServiceEntity service)
        {
            string primaryContact = service.GetPrimaryCustomerContact().TrimOrEmpty();
            string primaryCustomer = service.CustomerName.TrimOrEmpty();
            if (string.IsNullOrWhiteSpace(primaryContact))
            {
                return primaryCustomer;
            }
            else
            {
                return primaryCustomer + ", " + primaryContact;
            }
        }

        /// <summary>
        /// Mirror of GetDetailSourceAsync for the other party. It uses the Customer2 fields, the
        /// opposite time slot (the picking slot for deliveries) and the other notes field
        /// (DeliveryNotes for pickups, PickingNotes otherwise).
        /// </summary>
        public Task<string> GetDetailDestinationAsync(ServiceEntity service, bool online)
        {
            string notes = service.ServiceType == ServiceTypeEnum.Pickup ? service.DeliveryNotes : service.PickingNotes;
            string timeSlot = service.IsDeliveryType() ? GetFormattedPickingTimeSlot(service) : GetFormattedDeliveryTimeSlot(service);
            string text = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", service.GetOriginDepartment().TrimOrEmpty().AddCrIfNotEmpty(),
                service.Customer2AddressStreet.TrimOrEmpty().AddCrIfNotEmpty(), service.Customer2AddressLocation.TrimOrEmpty().AddCrIfNotEmpty(),
                string.Format("{0} {1}", service.Customer2AddressZipcode, service.Customer2AddressState).TrimOrEmpty().AddCrIfNotEmpty(),
                service.Customer2Phone.TrimOrEmpty().AddCrIfNotEmpty(),
                timeSlot.TrimOrEmpty().AddCrIfNotEmpty(),
                notes.TrimOrEmpty().AddCrIfNotEmpty(),
                GetSecondaryFormattedSubscriberNumber(service).TrimOrEmpty());
            // Without RegexOptions.Multiline the pattern is anchored to the whole text, so it only
            // rewrites text made of zeros and a line feed, dropping the line feed; a lone line
            // feed becomes an empty string.
            text = Regex.Replace(text, "^(0*)\n$", "$1");
            return Task.FromResult(text);
        }

        /// <summary>
        /// Same shape as the source customer name, built from the secondary name and the subclass's
        /// secondary contact.
        /// </summary>
        public string GetFormattedDetailDestinationCustomerName(ServiceEntity service)
        {
            string secondaryContact = GetSecondaryCustomerContact(service).TrimOrEmpty();
            string secondaryCustomer = GetSecondaryCustomerName(service).TrimOrEmpty();
            if (string.IsNullOrWhiteSpace(secondaryContact))
            {
                return secondaryCustomer;
            }
            else
            {
                return secondaryCustomer + ", " + secondaryContact;
            }
        }

        /// <summary>
        /// Auxiliary block order: return info, other management, customer reference, admission
        /// date, page count, envelope number, then the weight with one decimal and the kilos label
        /// (12.34 gives "12.3"). Each optional part is empty when its field is empty, NoneSelected,
        /// or the page count is zero.
        /// </summary>
        public async Task<string> GetDetailAuxiliaryInfoAsync(ServiceEntity service, bool online)
        {
            var returnServiceCode = string.IsNullOrEmpty(service.ReturnServiceCode) ? "" : service.ReturnServiceCode;
            var returnInfo = await GetReturnInfoAsync(service, returnServiceCode, online);
            var plantilla = "{0}{1}{5}{6}{7}{2}{3:0.0} {4}";
            // The pattern is anchored at the start of the text and '.' stops at a line feed, so
            // trailing line feeds are dropped only when the content before them is a single line.
            return Regex.Replace(string.Format(plantilla, returnInfo.AddCrIfNotEmpty(),
                (service.OtherManagement == ServiceManagementTypeEnum.NoneSelected ? "" : service.OtherManagement.GetStringVal()).TrimOrEmpty().AddCrIfNotEmpty(),
                string.IsNullOrEmpty(service.EnvelopeNumber) ? "" : string.Format(TextSource.GetText("ServiceDetailsController_FourthBlock_EnvelopeNumber"), service.EnvelopeNumber).TrimOrEmpty().AddCrIfNotEmpty(),
                service.Weight, TextSource.GetText("ServiceDetailsController_FourthBlock_Kilos"),
                (string.IsNullOrEmpty(service.CustomerReference) ? "" : string.Format("{0} {1}", TextSource.GetText("ServiceDetailsController_FourthBlock_Reference"), service.CustomerReference).TrimOrEmpty().AddCrIfNotEmpty()),
                (string.IsNullOrEmpty(service.DocAdmissionDate) ? "" : string.Format("{0} {1}", TextSource.GetText("ServiceDetailsController_FourthBlock_DocAdmissionDate"), service.DocAdmissionDate).TrimOrEmpty().AddCrIfNotEmpty()),
                (service.DocNumberOfPages > 0 ? string.Format("{0} {1}", TextSource.GetText("ServiceDetailsController_FourthBlock_DocNumberOfPages"), service.DocNumberOfPages).TrimOrEmpty().AddCrIfNotEmpty() : "")), "^(.*)(\n)*$", "$1");
        }

        /// <summary>
        /// The same auxiliary image id is returned for every service.
        /// </summary>
        public Task<string> GetDetailAuxiliaryInfoImageId(ServiceEntity service)
        {
            return Task.FromResult(IMAGEID_AUX_INFO);
        }

        /// <summary>
        /// Three lines: the volume's state name, its reference, and its weight with height x width
        /// x depth. Example: weight 3 and dimensions 10, 20, 30 give "&lt;weight label&gt; 3 /
        /// &lt;measures label&gt; 10x20x30".
        /// </summary>
        public async Task<string> GetDetailVolumesInfoAsync(ServiceEntity service, Volume volume, IEnumerable<States> statesList)
        {
            var volumeState = await service.GetVolumeStateDescriptionAsync(volume.Number, statesList);
            var plantilla = "{0}{1}{2}";
            var volumeParam1 = string.Format("{0} {1} / {2} {3}x{4}x{5}", TextSource.GetText("Label_Item_ServiceDetails_Volumes_Weight"), volume.Weight, TextSource.GetText("Label_Item_ServiceDetails_Volumes_Measures"), volume.Height, volume.Width, volume.Depth);
            return string.Format(plantilla, volumeState, Environment.NewLine + TextSource.GetText("Label_Item_ServiceDetails_Volumes_Reference") + " " + volume.Reference, Environment.NewLine + volumeParam1);
        }

        /// <summary>
        /// Online mode shows the raw MustPickReturn value. Offline it shows the localized return
        /// type description, followed by " / " and the return service name when a return service
        /// code exists.
        /// </summary>
        private async Task<string> GetReturnInfoAsync(ServiceEntity service, string returnServiceCode, bool online)
        {
            if (online)
            {
                return string.IsNullOrEmpty(service.MustPickReturn) ? "" : service.MustPickReturn;
            }
            string returnDescription = (await GetReturnTypeDescriptionAsync(service)).TrimOrEmpty();
            string returnServiceName = (await ServiceCategoryListFactory.LoadAndGetInstanceAsync()).GetReturnServiceName(returnServiceCode);
            if (!string.IsNullOrEmpty(returnServiceCode))
            {
                returnDescription = string.Format("{0} / {1}", returnDescription, returnServiceName);
            }
            return returnDescription;
        }

        /// <summary>
        /// Splits a '|'-joined franchise value and pads a single entry with an empty second one, so
        /// index 1 always exists: "F1" becomes ["F1", ""], while "F1|F2" stays two items.
        /// </summary>
        private List<string> GetOnlineServiceFranchises(ServiceEntity service)
        {
            List<string> fraquicias = service.AssignedFranchiseID.GetValueIfNull().Split('|').ToList();
            if (fraquicias.Count == 1)
            {
                fraquicias.Add("");
            }

            return fraquicias;
        }

        /// <summary>
        /// Same splitting and padding as GetOnlineServiceFranchises, applied to messenger ids.
        /// </summary>
        private List<string> GetOnlineServiceMessengers(ServiceEntity service)
        {
            List<string> messengers = service.AssignedMessengerID.GetValueIfNull().Split('|').ToList();
            if (messengers.Count == 1)
            {
                messengers.Add("");
            }

            return messengers;
        }

        /// <summary>
        /// Empty by default, so the detail texts show no subscriber number unless a subclass
        /// overrides these.
        /// </summary>
        protected virtual string GetPrimaryFormattedSubscriberNumber(ServiceEntity service)
        {
            return "";
        }
        protected virtual string GetSecondaryFormattedSubscriberNumber(ServiceEntity service)
        {
            return "";
        }

        /// <summary>
        /// Localized subscriber label followed by the service's subscriber number.
        /// </summary>
        protected string GetFormattedSubscriberNumber(ServiceEntity service)
        {
            return string.Format("{0} {1}", TextSource.GetText("Label_Service_Subscriber"), service.SubscriberNumber);
        }

        public virtual string GetDestinationDepartment(ServiceEntity service)
        {
            return "";
        }

        public virtual string GetOriginDepartment(ServiceEntity service)
        {
            return "";
        }

        /// <summary>
        /// Loads the return types list and maps the MustPickReturn code to its description.
        /// </summary>
        public async Task<string> GetReturnTypeDescriptionAsync(ServiceEntity service)
        {
            var serviceReturnTypesList = await ServiceReturnTypesFactory.LoadAndGetInstanceAsync();
            return serviceReturnTypesList.GetDescription(service.MustPickReturn);
        }

        /// <summary>
        /// Reimbursement type text plus the amount with two decimals and a euro sign; 12.5 gives
        /// "&lt;type&gt; 12.50€", with the decimal separator taken from the current culture.
        /// Returns empty when reimbursement does not apply.
        /// </summary>
        public virtual string GetFormattedReembursement(ServiceEntity service)
        {
            if (service.ReimbursementType == ServiceReimbursementTypeEnum.NotApplicable)
            {
                return "";
            }
            return string.Format("{0} {1:0.00€}", service.ReimbursementType.GetStringVal(), service.ServiceReimbursement);
        }

        public virtual bool HasIssue(ServiceEntity service)
        {
            return false;
        }

        /// <summary>
        /// Returns the time of the stored local change when IsWaitingAsync is true, and
        /// DateTime.MinValue otherwise.
        /// </summary>
        public async Task<DateTime> WaitingDatetimeAsync(ServiceEntity service, IEnumerable<States> allStates, IEnumerable<StateParameters> allStateParameters)
        {
            var date = DateTime.MinValue;
            if (await IsWaitingAsync(service, allStates, allStateParameters))
            {
                var localChange = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);
                return localChange.LastChangeTime;
            }
            return date;
        }

        /// <summary>
        /// Non-documented services read as authorized when last changed by an officer and as
        /// unknown otherwise; documented services get an empty string.
        /// </summary>
        public string GetNonDocumentedStateDescription(ServiceEntity service)
        {
            if (service.IsNonDocumented())
            {
                string descriptionKey = service.LastChangeSource == LastChangeSourceEnum.Officer
                    ? "Label_Item_ServiceDetails_NonDocumented_AuthorizedState"
                    : "Label_Item_ServiceDetails_NonDocumented_UnknownState";
                return TextSource.GetText(descriptionKey);
            }
            return "";
        }

        /// <summary>
        /// Delivery and picking each include their non-documented variant; a service type outside
        /// these four is neither.
        /// </summary>
        public bool IsDeliveryType(ServiceEntity service)
        {
            return service.ServiceType == ServiceTypeEnum.Delivery || service.ServiceType == ServiceTypeEnum.NonDocDelivery;
        }

        public bool IsPickingType(ServiceEntity service)
        {
            return service.ServiceType == ServiceTypeEnum.Pickup || service.ServiceType == ServiceTypeEnum.NonDocPickup;
        }

        public bool IsNonDocumented(ServiceEntity service)
        {
            return service.ServiceType == ServiceTypeEnum.NonDocDelivery || service.ServiceType == ServiceTypeEnum.NonDocPickup;
        }

        /// <summary>
        /// Documented services can always be finished. Non-documented ones can be finished only
        /// after an officer change and only when assigned to this user, ignoring the service state.
        /// </summary>
        public bool IsServiceTypeAllowedToFinish(ServiceEntity service)
        {
            if (!service.IsNonDocumented())
            {
                return true;
            }
            return service.LastChangeSource == LastChangeSourceEnum.Officer && service.IsAssignedToCurrentUser(true);
        }

        public string GetSecondaryCustomerName(ServiceEntity service)
        {
            return service.Customer2Name;
        }

        public string GetCustomerAddressStreet(ServiceEntity service)
        {
            return service.CustomerAddressStreet;
        }

        public string GetCustomerAddressLocation(ServiceEntity service)
        {
            return service.CustomerAddressLocation;
        }

        public string GetCustomerAddressZipCode(ServiceEntity service)
        {
            return service.CustomerAddressZipcode;
        }

        /// <summary>
        /// Reads the volume's receptor code from the local change when that volume was changed
        /// locally, and from the service otherwise. The code is mapped to a state name, empty when
        /// unknown. First throws if no volume has that number.
        /// </summary>
        public async Task<string> GetVolumeStateDescriptionAsync(ServiceEntity service, int volumeNumber, IEnumerable<States> statesList)
        {
            string state = "";
            if (await ServicesLocalChangesFactory.VolumeExistsAsync(service.Number, volumeNumber))
            {
                var localChange = await ServicesLocalChangesFactory.GetChangeAsync(service.Number);
                var volumes = VolumesParser.Parse(localChange.Volumes);
                state = volumes.First(v => v.Number == volumeNumber).Receptor;
            }
            else
            {
                state = service.VolumesList.First(v => v.Number == volumeNumber).Receptor;
            }
            return statesList.FirstOrDefault(s => s.G3Code == state)?.Name ?? "";
        }

        /// <summary>
        /// Remaining volumes, for example 5 total with 2 delivered gives 3; there is no clamping,
        /// so more delivered than total gives a negative count.
        /// </summary>
        public int GetVolumesToDeliver(ServiceEntity service)
        {
            return service.NumberOfVolumes - service.UpToDateDeliveredVolumes;
        }

        /// <summary>
        /// Start time for route planning: a real start limit earlier than the route start is moved
        /// up to the route start. The any-time sentinel, or a start at or after the route start, is
        /// returned as is.
        /// </summary>
        public DateTimeOffset GetStartTimeForRoute(ServiceEntity service, DateTimeOffset routeStartTime)
        {
            DateTime? time = GetTimeStartLimit(service);
            if (!CanBeExecutedAtAnyTime(time.Value))
            {
                if (time < routeStartTime)
                {
                    return routeStartTime;
                }
            }
            return new DateTimeOffset(time.Value);
        }

        /// <summary>
        /// End time for route planning. When the service has no real limit, or its limit (with 1901
        /// dates moved to today) is before the route start or already past, the end becomes
        /// 23:59:59 on the route's day at zero offset. Otherwise it is that limit.
        /// </summary>
        public DateTimeOffset GetEndTimeForRoute(ServiceEntity service, DateTimeOffset routeStartTime)
        {
            DateTime limitForLimitedPickings = GetTimeLimit(service);
            DateTime limitForRoute = GetTimeLimit(service, true);
            if (CanBeExecutedAtAnyTime(limitForLimitedPickings) || limitForRoute < routeStartTime || limitForRoute < DateTime.Now.GetCurrentDateTime())
            {
                return new DateTimeOffset(routeStartTime.Year, routeStartTime.Month, routeStartTime.Day, 23, 59, 59, TimeSpan.Zero);
            }
            else
            {
                return new DateTimeOffset(GetTimeLimit(service, true));
            }
        }

        public bool CanBeExecutedAtAnyTime(ServiceEntity service)
        {
            DateTime dateTime = GetTimeLimit(service);
            return CanBeExecutedAtAnyTime(dateTime);
        }

        /// <summary>
        /// Any-time means exactly the sentinel 1901-01-01 00:00, which GetTimeLimit also returns
        /// for an empty TimeLimit; seconds are not checked.
        /// </summary>
        private bool CanBeExecutedAtAnyTime(DateTime dateTime)
        {
            return dateTime.Year == 1901 && dateTime.Month == 1 && dateTime.Day == 1 && dateTime.Hour == 0 && dateTime.Minute == 0;
        }

        /// <summary>
        /// Parses TimeLimit with the entity's format, and an empty value gives DefaultTimeLimit
        /// unchanged even with the flag set. With convertMinDatesToToday, a 1901-01-01 limit keeps
        /// its time but takes today's date; for example, 1901-01-01 14:30 becomes today at 14:30.
        /// </summary>
        public DateTime GetTimeLimit(ServiceEntity service, bool convertMinDatesToToday = false)
        {
            if (string.IsNullOrEmpty(service.TimeLimit))
            {
                return DefaultTimeLimit;
            }
            var timeLimit = DateTime.ParseExact(service.TimeLimit, ServiceEntity.TimeLimitFormat, CultureInfo.CurrentCulture);

            if (convertMinDatesToToday && timeLimit.Year == DefaultTimeLimit.Year && timeLimit.Month == DefaultTimeLimit.Month && timeLimit.Day == DefaultTimeLimit.Day)
            {
                var currentdate = DateTime.Now.GetCurrentDateTime();
                timeLimit = new DateTime(currentdate.Year, currentdate.Month, currentdate.Day, timeLimit.Hour, timeLimit.Minute, timeLimit.Second);
            }
            return timeLimit;
        }

        /// <summary>
        /// Formats the window as "day start-end". The day is the limit's dd/MM, replaced by the
        /// yesterday, today or tomorrow label, checked in that order with the later match winning;
        /// a 1901 limit counts as today. Example: start 09:00 and a limit tomorrow at 13:00 give
        /// "&lt;tomorrow&gt; 09:00-13:00", or "09:00-13:00" with includeDate false.
        /// </summary>
        public virtual string GetTimeLimitFormatted(ServiceEntity service, bool includeDate = true)
        {
            var startDate = GetTimeStartLimit(service, true);

            DateTime timeLimit = GetTimeLimit(service);
            string day = "";
            if (includeDate)
            {
                day = timeLimit.ToString("dd/MM");

                DateTime currentDateTime = DateTime.Now.GetCurrentDateTime();
                if (IsYesterday(service, currentDateTime))
                {
                    day = TextSource.GetText("Label_Item_TimeLimit_Yesterday");
                }

                if (IsToday(service, currentDateTime))
                {
                    day = TextSource.GetText("Label_Item_TimeLimit_Today");
                }

                if (IsTomorrow(service, currentDateTime))
                {
                    day = TextSource.GetText("Label_Item_TimeLimit_Tomorrow");
                }
            }


            StringBuilder returnString = new StringBuilder();

            if (!string.IsNullOrEmpty(day))
            {
                returnString.Append(day + " ");
            }

            if (startDate.HasValue)
            {
                returnString.Append(string.Format("{0:HH:mm}-", startDate.Value));
            }
            returnString.Append(timeLimit.ToString("HH:mm"));

            return returnString.ToString();
        }

        /// <summary>
        /// These date comparisons ignore the time of day. IsToday also returns true for any limit
        /// in year 1901, including an empty TimeLimit.
        /// </summary>
        public bool IsYesterday(ServiceEntity service, DateTime currentDate)
        {
            var limit = GetTimeLimit(service);
            return limit.Date == currentDate.Date.AddDays(-1);
        }

        public bool IsToday(ServiceEntity service, DateTime currentDate)
        {
            var limit = GetTimeLimit(service);
            return limit.Date == currentDate.Date || limit.Year == DefaultTimeLimit.Year;
        }

        public bool IsTomorrow(ServiceEntity service, DateTime currentDate)
        {
            var limit = GetTimeLimit(service);
            return limit.Date == currentDate.Date.AddDays(1);
        }

        /// <summary>
        /// These use the entity's GetTimeLimit and exclude limits that IsToday accepts, so a
        /// time-only (1901) limit is never older or newer.
        /// </summary>
        public bool IsOlderThanYesterday(ServiceEntity service, DateTime currentDate)
        {
            var timeLimit = service.GetTimeLimit();
            return timeLimit.Date < currentDate.Date.AddDays(-1) && !IsToday(service, currentDate);
        }

        public bool IsOlderThanToday(ServiceEntity service, DateTime currentDate)
        {
            var timeLimit = service.GetTimeLimit();
            return timeLimit.Date < currentDate.Date && !IsToday(service, currentDate);
        }

        public bool IsNewerThanTomorrow(ServiceEntity service, DateTime currentDate)
        {
            var timeLimit = service.GetTimeLimit();
            return timeLimit.Date > currentDate.Date.AddDays(1) && !IsToday(service, currentDate);
        }

        /// <summary>
        /// Missing slot bounds become DateTime.MinValue before formatting. A DueOn in 1901 means no
        /// due date, so the two time slots are shown; otherwise the localized due-on text with
        /// DueOn is shown.
        /// </summary>
        protected string GetFormattedDeliveryTimeSlot(ServiceEntity service)
        {
            DateTime t1f = !service.TimeSlot1From.HasValue ? DateTime.MinValue : service.TimeSlot1From.Value;
            DateTime t1t = !service.TimeSlot1To.HasValue ? DateTime.MinValue : service.TimeSlot1To.Value;
            DateTime t2f = !service.TimeSlot2From.HasValue ? DateTime.MinValue : service.TimeSlot2From.Value;
            DateTime t2t = !service.TimeSlot2To.HasValue ? DateTime.MinValue : service.TimeSlot2To.Value;
            if (service.DueOn.Year == DefaultTimeLimit.Year)
            {
                return string.Format(TextSource.GetText("Service_TimeSlot"), t1f, t1t, t2f, t2t);
            }
            else
            {
                return string.Format(TextSource.GetText("Service_DueOn"), service.DueOn);
            }
        }

        /// <summary>
        /// Picking slots are always shown in the time-slot template, with no due-date alternative.
        /// </summary>
        protected string GetFormattedPickingTimeSlot(ServiceEntity service)
        {
            DateTime t1f = !service.TimeSlot1FromPicking.HasValue ? DateTime.MinValue : service.TimeSlot1FromPicking.Value;
            DateTime t1t = !service.TimeSlot1ToPicking.HasValue ? DateTime.MinValue : service.TimeSlot1ToPicking.Value;
            DateTime t2f = !service.TimeSlot2FromPicking.HasValue ? DateTime.MinValue : service.TimeSlot2FromPicking.Value;
            DateTime t2t = !service.TimeSlot2ToPicking.HasValue ? DateTime.MinValue : service.TimeSlot2ToPicking.Value;
            return string.Format(TextSource.GetText("Service_TimeSlot"), t1f, t1t, t2f, t2t);
        }
        #endregion
    }
}
