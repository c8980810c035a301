/*
 * Turns an operation type and its model into a handler object, then either runs that handler or
 * asks it for an upload record. A private dictionary maps each operation type to a handler class;
 * the static constructor fills it, and the other members only read it after that. The two
 * GetMobileOperationLogic overloads look up the class, find a public constructor by its parameter
 * types through reflection, and invoke it. One overload builds handlers with a service entity
 * (five constructor parameters), the other without one (four). The public ProcessOperationAsync
 * and GetUploadOperationAsync overloads fill in a new Guid and the current time, and the two
 * Process helpers build specific models that go down the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Utilities;

using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    /// <summary>
    /// Maps each operation type to its handler class and builds handlers by reflection. A type
    /// missing from the map throws InvalidOperationException.
    /// </summary>
    public static class MobileOperationsFactory
    {
        /// <summary>
        /// Several operation types share one handler class. Each mapped class must expose a public
        /// constructor whose parameter list matches one of the two overloads of
        /// GetMobileOperationLogic.
        /// </summary>
        private static Dictionary<OperationTypeEnum, Type> _mobileOperations;

        /// <summary>
        /// The static constructor fills the map once, before first use. Duplicate keys in the
        /// initializer would make it throw, and the whole factory would then be unusable.
        /// </summary>
        static MobileOperationsFactory()
        {
            // Lookup is by key alone, so the handler class must match the model type the caller
            // passes as T. For example, ServiceRefused and Lectura_rechazada both map to
            // MobileOperationServiceRefused, so either key with a
            // MobileOperationServiceRefusedModel builds the same class. That handler then receives
            // whichever key it was built with as its action. A new operation type needs an entry
            // here and a public constructor in its class with the shape of the overload that will
            // be used. Without the entry, every path throws InvalidOperationException.
            _mobileOperations = new Dictionary<OperationTypeEnum, Type>()
            {
                {OperationTypeEnum.ServiceReopenDelivery, typeof(MobileOperationReopenDelivery) },
                {OperationTypeEnum.ServicePickInPlatformResult, typeof(MobileOperationPickInPlatform)},
                {OperationTypeEnum.ServiceInPlatform, typeof(MobileOperationPickInPlatform)},
                {OperationTypeEnum.ServiceAssignedDelivery, typeof(MobileOperationDeliverySelfAssigned)},
                {OperationTypeEnum.ServiceAssignedPicking, typeof(MobileOperationPickingSelfAssigned)},
                {OperationTypeEnum.ServiceRefused, typeof(MobileOperationServiceRefused)},
                {OperationTypeEnum.AddDeliveryNotDocumentedResult, typeof(MobileOperationNonDocumentedDelivery)},
                {OperationTypeEnum.AddServiceNotDocumentedOperation, typeof(MobileOperationNonDocumentedPicking)},
                {OperationTypeEnum.DeleteDeliveryNotDocumentedOperation, typeof(MobileOperationNonDocumentedDeleted)},
                {OperationTypeEnum.DeleteServiceNotDocumentedOperation, typeof(MobileOperationNonDocumentedDeleted)},
                {OperationTypeEnum.DeliveryRetire, typeof(MobileOperationServiceCompleted)},
                {OperationTypeEnum.ServiceCancel, typeof(MobileOperationServiceCompleted)},
                {OperationTypeEnum.ServiceReturnCollection, typeof(MobileOperationServiceCompleted)},
                {OperationTypeEnum.AddIssue, typeof(MobileOperationAddIssue)},
                {OperationTypeEnum.AddIssueWithAttachments, typeof(MobileOperationAddIssue)},
                {OperationTypeEnum.DeliveryAddIssue, typeof(MobileOperationAddIssue)},
                {OperationTypeEnum.PickingAddIssue, typeof(MobileOperationAddIssue)},
                {OperationTypeEnum.ExitTransitPlatform, typeof(MobileOperationPassThroughPlatform)},
                {OperationTypeEnum.EntryPointCorner, typeof(MobileOperationInPlatform)},
                {OperationTypeEnum.EntryTransitPlatform, typeof(MobileOperationInPlatform) },
                {OperationTypeEnum.DefineDeliveryDocumented, typeof(MobileOperationDocumentedDelivery) },
                {OperationTypeEnum.DefinePickingDocumented, typeof(MobileOperationDocumentedPicking) },
                {OperationTypeEnum.AddUnassignedDeliveryResult, typeof(MobileOperationUnassignedDeliveryReceived) },
                {OperationTypeEnum.AddUnassignedPickingResult, typeof(MobileOperationUnassignedPickingReceived) },
                {OperationTypeEnum.DeliveryCancelled, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.CancelDelivery, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.ReturnFromCustomer, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.FinalizedMobileOperationDelivery, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.FinalizedMobileOperationPartialDelivery, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.FinalizedMobileOperationDeliveryExpress, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.FinalizedMobileOperationPartialDeliveryExpress, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.MobileOperationFinalizeServiceV2, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.FinishVolume, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.FinishSeviceAndAffectedVolumes, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.MarkDelivery, typeof(MobileOperationMarkedDelivery) },
                {OperationTypeEnum.MarkPicking, typeof(MobileOperationMarkedPicking) },
                {OperationTypeEnum.MobileCall, typeof(MobileOperationCallMade) },
                {OperationTypeEnum.MobileCallAuto, typeof(MobileOperationCallMade) },
                {OperationTypeEnum.PreClassifyService, typeof(MobileOperationPreClassifyServiceInPlatform) },
                {OperationTypeEnum.MarkService, typeof(MobileOperationMarkedServices) },
                {OperationTypeEnum.ProvideServiceInformation, typeof(MobileOperationServiceInfoRequest) },
                {OperationTypeEnum.VehicleEnters, typeof(MobileOperationVehicleEntersPlatform) },
                {OperationTypeEnum.VehicleExits, typeof(MobileOperationVehicleExitsPlatform) },
                {OperationTypeEnum.VehicleExtra, typeof(MobileOperationVehicleExtra) },
                {OperationTypeEnum.NearbyMobileDelivery, typeof(MobileOperationServiceNearLocation) },
                {OperationTypeEnum.NearbyMobilePicking, typeof(MobileOperationServiceNearLocation) },
                {OperationTypeEnum.WarehouseVehicleLoadFirst, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.WarehouseVehicleLoadOthers, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.WarehouseVehicleUnloadFirst, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.WarehouseVehicleUnloadOthers, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.GpsInService, typeof(MobileOperationServiceGeolocated) },
                {OperationTypeEnum.GpsOutOfService, typeof(MobileOperationServiceGeolocated) },
                {OperationTypeEnum.VehicleDeliveryAll, typeof(MobileOperationManifestDelivery) },
                {OperationTypeEnum.VehicleDeliverySome, typeof(MobileOperationPlatformPickingDistribution) },
                {OperationTypeEnum.VehicleDeliveryNoDoc, typeof(MobileOperationPlatformPickingDistributionNoDocumented) },
                {OperationTypeEnum.VehiclePickingAll, typeof(MobileOperationDeliveryDistribution) },
                {OperationTypeEnum.VehiclePickingSome, typeof(MobileOperationDeliveryDistributionNoDocumented) },
                {OperationTypeEnum.PlannedRoute, typeof(MobileOperationPlannedRoute) },
                {OperationTypeEnum.PlannedDeliveryArrivalTime, typeof(MobileOperationServiceWithPlannedArrivalTime) },
                {OperationTypeEnum.PlannedPickingArrivalTime, typeof(MobileOperationServiceWithPlannedArrivalTime) },
                {OperationTypeEnum.ArrivalToPlatformDelivery, typeof(MobileOperationArrivalToPlatform) },
                {OperationTypeEnum.ArrivalToPlatformPicking, typeof(MobileOperationArrivalToPlatform) },
                {OperationTypeEnum.ArrivalFromPlatformAll, typeof(MobileOperationArrivalFromPlatform) },
                {OperationTypeEnum.OpenServiceDelivery, typeof(MobileOperationServiceRead) },
                {OperationTypeEnum.OpenServicePicking, typeof(MobileOperationServiceRead) },
                {OperationTypeEnum.ApplicationClosed, typeof(MobileOperationApplicationClosed) },
                {OperationTypeEnum.ConfigurationChanged, typeof(MobileOperationConfigurationChanged) },
                {OperationTypeEnum.SessionInitialized, typeof(MobileOperationSessionInitialized) },
                {OperationTypeEnum.SessionEnded, typeof(MobileOperationSessionEnded) },
                {OperationTypeEnum.FilterServiceAlert, typeof(MobileOperationApplicationInitialized) },
                {OperationTypeEnum.ServiceUnassigned, typeof(MobileOperationServiceUnassigned) },
                {OperationTypeEnum.FilterServiceNotDocumented, typeof(MobileOperationUnassignedPicking) },
                {OperationTypeEnum.SendMessageToWarehouse, typeof(MobileOperationInternalMessage) },
                {OperationTypeEnum.NewMessageFromDepositReply, typeof(MobileOperationNewInternalMessageReply) },
                {OperationTypeEnum.DepositMessageAdd, typeof(MobileOperationTaskMessageAdded) },
                {OperationTypeEnum.DepositPickingResult, typeof(MobileOperationProcessTaskMessage) },
                {OperationTypeEnum.DepositPlatformResult, typeof(MobileOperationProcessTaskMessage) },
                {OperationTypeEnum.DepositDeliveryResult, typeof(MobileOperationProcessTaskMessage) },
                {OperationTypeEnum.DepositDeliveryUserResult, typeof(MobileOperationProcessTaskMessage) },
                {OperationTypeEnum.DepositPickingUserResult, typeof(MobileOperationProcessTaskMessage) },
                {OperationTypeEnum.DepositCancelServiceEverywhere, typeof(MobileOperationServiceConfirmation) },
                {OperationTypeEnum.DepositCancelServiceOnboard, typeof(MobileOperationServiceConfirmation) },
                {OperationTypeEnum.WarehouseMessageAdd, typeof(MobileOperationInternalMessage) },
                {OperationTypeEnum.NewMessageFromWarehouseReply, typeof(MobileOperationInternalMessage) },
                {OperationTypeEnum.LoginUsernameInvalid, typeof(MobileOperationLoginUserNameInvalid) },
                {OperationTypeEnum.InvalidESN, typeof(MobileOperationInvalidESN) },
                {OperationTypeEnum.VehicleRegressed, typeof(MobileOperationRegresssionStates) },
                {OperationTypeEnum.StopCompeted, typeof(MobileOperationStopCompleted) },
                {OperationTypeEnum.ServiceRequestRead, typeof(MobileOperationRequestedCapture) },
                {OperationTypeEnum.EntryServiceField, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.EntryServiceFieldFirst, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositDeliveryInOperationResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositPickingInOperationResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositDeliveryInVacationsResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositPickingInVacationsResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositPickingForcedResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositDeliveryForcedResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositDeliveryPointCornerResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.DepositPickingPointCornerResult, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.ManualMarkTransit, typeof(MobileOperationMarkTransit) },
                {OperationTypeEnum.CitiboxNotificationPicking, typeof(MobileOperationServiceCitibox) },
                {OperationTypeEnum.DeliveryServiceOutside, typeof(MobileOperationAddFranchiseVehicle) },
                // Names other callers give the same operations: each goes to the handler of the model they pass.
                {OperationTypeEnum.DeliveryServiceRead, typeof(MobileOperationServiceRead) },
                {OperationTypeEnum.PickingServiceRead, typeof(MobileOperationServiceRead) },
                {OperationTypeEnum.PlannedRoute_FinalResult, typeof(MobileOperationPlannedRoute) },
                {OperationTypeEnum.PlannedRouteTruncated_CourierStopCompleted, typeof(MobileOperationStopCompleted) },
                {OperationTypeEnum.OperationApplicationClose, typeof(MobileOperationApplicationClosed) },
                {OperationTypeEnum.MobileConfigurationChanged, typeof(MobileOperationConfigurationChanged) },
                {OperationTypeEnum.Manifest, typeof(MobileOperationManifestDelivery) },
                {OperationTypeEnum.PreClassifyToPlatform, typeof(MobileOperationPreClassifyServiceInPlatform) },
                {OperationTypeEnum.PickupMobileServiceGeolocated, typeof(MobileOperationServiceGeolocated) },
                {OperationTypeEnum.DeliveryMobileServiceGeolocated, typeof(MobileOperationServiceGeolocated) },
                {OperationTypeEnum.geolocalizacion_entrega, typeof(MobileOperationServiceGeolocated) },
                {OperationTypeEnum.geolocalizacion_recogida, typeof(MobileOperationServiceGeolocated) },
                {OperationTypeEnum.AppInitialized, typeof(MobileOperationApplicationInitialized) },
                {OperationTypeEnum.AddExtraRoute, typeof(MobileOperationVehicleExtra) },
                {OperationTypeEnum.G3NotificationResponse, typeof(MobileOperationRequestedCapture) },
                {OperationTypeEnum.MobileOperationVehicleExitsPlatform, typeof(MobileOperationVehicleExitsPlatform) },
                {OperationTypeEnum.VehicleExit, typeof(MobileOperationVehicleExitsPlatform) },
                {OperationTypeEnum.VehicleEntersPlatform, typeof(MobileOperationVehicleEntersPlatform) },
                {OperationTypeEnum.VehicleEntry, typeof(MobileOperationVehicleEntersPlatform) },
                {OperationTypeEnum.P89_ADD_VEHICLE_PLAT, typeof(MobileOperationAddFranchiseVehicle) },
                {OperationTypeEnum.ServInfo, typeof(MobileOperationServiceInfoRequest) },
                {OperationTypeEnum.PassThroughPlatform, typeof(MobileOperationPassThroughPlatform) },
                {OperationTypeEnum.RetryCitiboxService, typeof(MobileOperationServiceCitibox) },
                {OperationTypeEnum.ApplicationError, typeof(MobileOperationApplicationError) },
                {OperationTypeEnum.ArrivalFromPlatform, typeof(MobileOperationArrivalFromPlatform) },
                {OperationTypeEnum.DeliveryDistribution, typeof(MobileOperationDeliveryDistribution) },
                {OperationTypeEnum.DocumentedDelivery, typeof(MobileOperationDocumentedDelivery) },
                {OperationTypeEnum.MarkTransit, typeof(MobileOperationMarkTransit) },
                {OperationTypeEnum.MarkedPicking, typeof(MobileOperationMarkedPicking) },
                {OperationTypeEnum.MobileOperationDocumentedDelivery, typeof(MobileOperationDocumentedDelivery) },
                {OperationTypeEnum.MobileOperationDocumentedPicking, typeof(MobileOperationDocumentedPicking) },
                {OperationTypeEnum.MobileOperationServiceUnassigned, typeof(MobileOperationServiceUnassigned) },
                {OperationTypeEnum.MobileOperationUnassignedDeliveryReceived, typeof(MobileOperationUnassignedDeliveryReceived) },
                {OperationTypeEnum.MobileOperationUnassignedPicking, typeof(MobileOperationUnassignedPicking) },
                {OperationTypeEnum.MobileOperationUnassignedPickingReceived, typeof(MobileOperationUnassignedPickingReceived) },
                {OperationTypeEnum.NonDocumentedDelivery, typeof(MobileOperationNonDocumentedDelivery) },
                {OperationTypeEnum.NonDocumentedPicking, typeof(MobileOperationNonDocumentedPicking) },
                {OperationTypeEnum.PickInPlatform, typeof(MobileOperationPickInPlatform) },
                {OperationTypeEnum.PickingSelfAssigned, typeof(MobileOperationPickingSelfAssigned) },
                {OperationTypeEnum.ReopenDelivery, typeof(MobileOperationReopenDelivery) },
                {OperationTypeEnum.AddDeliverySelfAssigned, typeof(MobileOperationDeliverySelfAssigned) },
                {OperationTypeEnum.AddNonDocumentedDeliverySelfAssigned, typeof(MobileOperationNonDocumentedDelivery) },
                {OperationTypeEnum.NonDocumentedDeletion, typeof(MobileOperationNonDocumentedDeleted) },
                {OperationTypeEnum.ArrivalFromPointCornerOrigin, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.Assignment_ReviewInPlatform, typeof(MobileOperationInPlatform) },
                {OperationTypeEnum.CONFIRMATION, typeof(MobileOperationServiceCompleted) },
                {OperationTypeEnum.DeliveryDistributionNoFoundInPickup, typeof(MobileOperationDeliveryDistributionNoDocumented) },
                {OperationTypeEnum.DeliveryFromDeliveryPointCorner, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.Lectura_rechazada, typeof(MobileOperationServiceRefused) },
                {OperationTypeEnum.Matricula_de_cami_n___DESCARGA, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.Matricula_de_cami_n_Manual___DESCARGA, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.LoadVehicle, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.LoadVehicleManualLicensePlateInput, typeof(MobileOperationLoadOrUnloadVehicle) },
                {OperationTypeEnum.MARKEDOFDELIVERIES, typeof(MobileOperationMarkedDelivery) },
                {OperationTypeEnum.NonDocumentedPickingDeleted, typeof(MobileOperationNonDocumentedDeleted) },
                {OperationTypeEnum.NONDOCUMENTEDPICKUP, typeof(MobileOperationNonDocumentedDeleted) },
                {OperationTypeEnum.POSTNONDOCUMENTED, typeof(MobileOperationPlatformPickingDistributionNoDocumented) },
                {OperationTypeEnum.POSTACQUISITIONINCDELIVERY, typeof(MobileOperationPlatformPickingDistribution) },
                {OperationTypeEnum.OperationConfirmPicking, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.OperationDepartureToPlatform, typeof(MobileOperationArrivalToPlatform) },
                {OperationTypeEnum.PICKDISTPOINTCORNERDEPOSIT, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.PICKDISTPOINTCORNERDESTINATION, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.PickingsMarchandise, typeof(MobileOperationMarkedServices) },
                {OperationTypeEnum.PickingToPlatform, typeof(MobileOperationArrivalToPlatform) },
                {OperationTypeEnum.PickingToPlatformFromPointCorner, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.PickingToPlatformFromPointCornerNonDocumented, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.PickInPlatformNonDocumented, typeof(MobileOperationPickInPlatform) },
                {OperationTypeEnum.RegressionsEstats, typeof(MobileOperationRegresssionStates) },
                {OperationTypeEnum.RemovePickingFromPointCornerOperation, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.Retenci_n_en_planta, typeof(MobileOperationInPlatform) },
                {OperationTypeEnum.ServiceInPointCorner, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.ServiceLinkedToPointInCorner, typeof(MobileOperationInPointCorner) },
                {OperationTypeEnum.ServiceNonDocumentedInPointCorner, typeof(MobileOperationInPointCorner) }
            };
        }

        /// <summary>
        /// Overload that creates a fresh operation id.
        /// </summary>
        public static Task ProcessOperationAsync<T>(ServiceEntity service, OperationTypeEnum action, T entity) where T : MobileOperationBaseModel
        {
            // Guid.NewGuid runs on every call, so two calls with the same entity are recorded as
            // two distinct operations. A caller that needs a known id, for example to link later
            // records to this one, must use the overload that takes operationId.
            return ProcessOperationAsync(service, action, entity, Guid.NewGuid());
        }

        /// <summary>
        /// Builds the handler through the constructor that takes the service entity and processes
        /// it at once, stamped with the current time.
        /// </summary>
        public static Task ProcessOperationAsync<T>(ServiceEntity service, OperationTypeEnum action, T entity, Guid operationId) where T : MobileOperationBaseModel
        {
            // The time stamp is read when this call is made. The handler object is not kept: the
            // caller only gets the task from ProcessOperation, and that task's completion marks
            // the end of processing. A missing or failing constructor surfaces here as a
            // synchronous exception, before any task exists.
            return GetMobileOperationLogic(service, action, entity, operationId, DateTime.Now.GetCurrentDateTime())
                .ProcessOperation();
        }

        /// <summary>
        /// Overload with no service entity; it creates a fresh operation id.
        /// </summary>
        public static Task ProcessOperationAsync<T>(OperationTypeEnum type, T model) where T : MobileOperationBaseModel
        {
            // Same id rule as the overload with a service: a new Guid for every call. Because no
            // service entity is given, the mapped class must declare a public four-parameter
            // constructor; otherwise the handler comes back null.
            return ProcessOperationAsync(type, model, Guid.NewGuid());
        }

        /// <summary>
        /// Takes the four-argument path. That path returns null when no constructor matches, and
        /// the call on the result would then throw NullReferenceException.
        /// </summary>
        public static Task ProcessOperationAsync<T>(OperationTypeEnum type, T model, Guid operationId) where T : MobileOperationBaseModel
        {
            // The time stamp comes from the same GetCurrentDateTime call that the service
            // overloads use, so operations from both paths are stamped the same way. Unlike the
            // service path, a constructor that throws does not surface its own exception here. The
            // handler comes back null, and the exception the caller sees comes from calling
            // ProcessOperation on that null.
            return GetMobileOperationLogic(type, model, operationId, DateTime.Now.GetCurrentDateTime())
                .ProcessOperation();
        }

        /// <summary>
        /// Overload that creates a fresh operation id for an upload operation.
        /// </summary>
        public static Task<UploadOperation> GetUploadOperationAsync<T>(ServiceEntity service, OperationTypeEnum type, T entity) where T : MobileOperationBaseModel
        {
            // This only adds a new Guid. The time stamp is added one level down, so both generated
            // values are taken within the same call chain.
            return GetUploadOperationAsync(service, type, entity, Guid.NewGuid());
        }

        /// <summary>
        /// Stamps the upload operation with the current time.
        /// </summary>
        public static Task<UploadOperation> GetUploadOperationAsync<T>(ServiceEntity service, OperationTypeEnum type, T entity, Guid operationId) where T : MobileOperationBaseModel
        {
            // The handler is built here but not processed. The returned task yields the upload
            // record that the handler produces, and whatever ProcessOperation would do is not
            // triggered.
            return GetUploadOperationAsync(service, type, entity, operationId, DateTime.Now.GetCurrentDateTime());
        }
        /// <summary>
        /// Records a refused read. It builds a minimal service entity that holds only the number
        /// and the type.
        /// </summary>
        public static Task ProcessRefusedServiceOperationAsync(string serviceNumber, ServiceTypeEnum serviceType,
            ServicePickTypeEnum servicePickType, string franchiseId, byte[] volumes, string assignmentType)
        {
            // Only Number and ServiceType are set; every other property keeps its default. The
            // handler therefore sees a service with no other data filled in, and the number and
            // type are the only values on which it can identify the refused service.
            var service = new ServiceEntity
            {
                Number = serviceNumber,
                ServiceType = serviceType,
            };

            // ServiceType is always "X" here. The note text is Spanish, and the assignment type is
            // repeated in OperationScreen.
            var operation = new MobileOperationServiceRefusedModel
            {
                PickType = servicePickType.GetIntValue(),
                ServiceFranchise = franchiseId,
                ServiceType = "X",
                Volumes = volumes,
                Notes = $"Lectura rechazada realizada en {assignmentType}",
                OperationScreen = assignmentType
            };
            ((ServiceMobileOperationModel)operation).ServiceNumber = serviceNumber;

            // This goes through the three-argument service overload, so a new Guid and the current
            // time are added. The five-parameter constructor of MobileOperationServiceRefused
            // matches the lookup, and that handler sets its state value when it builds the
            // details. The volumes array is passed by reference: changes the caller makes to it
            // before processing reads the model are seen by the handler.
            return MobileOperationsFactory.ProcessOperationAsync(service, OperationTypeEnum.ServiceRefused, operation);
        }

        /// <summary>
        /// Records a planned arrival time. Deliveries and pickings map to different operation
        /// types.
        /// </summary>
        public static Task ProcessServiceWithArrivalTimeAsync(ServiceEntity service, ArrivalTimeHourTypeEnum hourType, DateTimeOffset arrivalTime)
        {
            // service.Number is read at once, so a null service throws NullReferenceException
            // before any lookup. HourType stores the enum's numeric value. The "HH:mm" format
            // gives 24-hour hours and minutes of arrivalTime's own clock time and drops the
            // offset; for example, 2:05 pm at +02:00 becomes "14:05". The ':' is the current
            // culture's time separator.
            var op = new MobileOperationServiceWithPlannedArrivalTimeModel
            {
                ServiceNumber = service.Number,
                HourType = (int) hourType,
                Eta = arrivalTime.ToString("HH:mm")
            };

            // IsDeliveryType decides the key. Any service for which it returns false, not only
            // pickings, gets PlannedPickingArrivalTime. Both keys map to the same handler class,
            // so the choice changes only the action recorded, not which code runs.
            var operationType = service.IsDeliveryType() ? OperationTypeEnum.PlannedDeliveryArrivalTime : OperationTypeEnum.PlannedPickingArrivalTime;

            // The service entity is not passed on. Only the number copied into the model reaches
            // the handler, and MobileOperationServiceWithPlannedArrivalTime must declare a
            // four-parameter constructor for this path to build it.
            return ProcessOperationAsync(operationType, op);
        }

        /// <summary>
        /// Builds the handler through the five-parameter overload, so a missing or failing
        /// constructor throws at once instead of giving null. It then returns the handler's own
        /// upload task without processing the operation. The caller supplies both the id and the
        /// time stamp, which makes this the overload to use when replaying an operation with known
        /// values.
        /// </summary>
        public static Task<UploadOperation> GetUploadOperationAsync<T>(ServiceEntity service, OperationTypeEnum type, T entity, Guid operationId, DateTime timeStamp) where T : MobileOperationBaseModel
        {
            // The user id passed on is always an empty string.
            return GetMobileOperationLogic(service, type, entity, operationId, timeStamp).GetUploadOperationAsync("");
        }
        /// <summary>
        /// The user id defaults to empty. The time stamp is the current time and the operation id
        /// is new.
        /// </summary>
        public static async Task<UploadOperation> GetUploadOperationAsync<T>(OperationTypeEnum type, T entity, string userID = "") where T : MobileOperationBaseModel
        {
            // Because this method is async, every exception from the lookup is captured in the
            // returned task and rethrown at await, not at the call. That includes the
            // InvalidOperationException for an unmapped type and the NullReferenceException that
            // follows a null handler. The overloads that are not async throw synchronously
            // instead.
            return await GetMobileOperationLogic(type, entity, Guid.NewGuid(), DateTime.Now.GetCurrentDateTime())
                .GetUploadOperationAsync(userID);
        }

        /// <summary>
        /// Builds a handler that receives the service entity. Unlike the four-argument overload, a
        /// failure here is not caught: a missing constructor throws NullReferenceException and a
        /// failing constructor throws TargetInvocationException.
        /// </summary>
        public static MobileOperationBaseClass<T> GetMobileOperationLogic<T>(ServiceEntity service, OperationTypeEnum operationType, T entity, Guid operationId, DateTime timeStamp) where T : MobileOperationBaseModel
        {
            // This must run before the indexer below. Without it, an unmapped type would fail with
            // KeyNotFoundException, whose message does not name the operation type.
            EnsureOperationTypeIsRegistered(operationType);

            // typeof(T) is the caller's compile-time model type, not the runtime type of entity.
            // For example, with T = MobileOperationServiceRefusedModel and the key ServiceRefused,
            // every parameter of the five-parameter constructor of MobileOperationServiceRefused
            // equals a listed type, so that constructor is chosen.
            var ctr = GetConstructorForType(_mobileOperations[operationType],
                new List<Type>()
                {
                    typeof(ServiceEntity),
                    typeof(OperationTypeEnum),
                    typeof(T),
                    typeof(Guid),
                    typeof(DateTime)
                });

            // The "as" cast yields null when the mapped class is not a MobileOperationBaseClass<T>
            // for this T.
            return ctr.Invoke(new object[] { service, operationType, entity, operationId, timeStamp }) as MobileOperationBaseClass<T>;
        }

        /// <summary>
        /// Builds a handler with no service entity. Any exception thrown while finding or running
        /// the constructor makes it return null.
        /// </summary>
        public static MobileOperationBaseClass<T> GetMobileOperationLogic<T>(OperationTypeEnum operationType, T entity, Guid operationId, DateTime timeStamp) where T : MobileOperationBaseModel
        {
            // An unregistered type still throws here, because this check runs outside the try.
            EnsureOperationTypeIsRegistered(operationType);

            // The try wraps the constructor search, the invoke and the cast. When no constructor
            // matches, ctr is null and ctr.Invoke throws NullReferenceException, which the catch
            // turns into null. A missing constructor, a throwing constructor and an invoke failure
            // all look the same to the caller.
            try
            {
                // The handler classes MobileOperationServiceRefused and
                // MobileOperationServiceUnassigned each declare only the five-parameter
                // constructor. For their keys, including Lectura_rechazada and
                // MobileOperationServiceUnassigned, no candidate has four parameters, so this path
                // returns null for them.
                var ctr = GetConstructorForType(_mobileOperations[operationType],
                new List<Type>()
                {
                    typeof(OperationTypeEnum),
                    typeof(T),
                    typeof(Guid),
                    typeof(DateTime)
                });
                // The argument array follows the order of the type list, not the order of the
                // chosen constructor's parameters. Invoke then passes the values by position:
                // operationType first, then entity, operationId and timeStamp.
                return ctr.Invoke(new object[] { operationType, entity, operationId, timeStamp }) as MobileOperationBaseClass<T>;
            }
            catch (Exception)
            {
                // The exception is discarded, so nothing about the cause reaches the caller.
                // Callers that need to tell the failures apart must check for null themselves.
                return null;
            }
        }

        /// <summary>
        /// Returns the first public declared constructor with the same number of parameters in
        /// which every parameter type is assignable from some listed type. The order of the
        /// parameters is not checked. Returns null when none qualifies.
        /// </summary>
        private static ConstructorInfo GetConstructorForType(Type tp, List<Type> ctrParameterTypes)
        {
            // The count filter runs first, so only constructors with exactly as many parameters as
            // listed types (four or five here) reach the per-parameter test. Constructors that are
            // not public are skipped even if their parameters fit. When several constructors
            // qualify, the order in which reflection lists them decides which one is returned.
            return tp.GetTypeInfo().DeclaredConstructors.Where(c =>
                    c.IsPublic && c.GetParameters().Count() == ctrParameterTypes.Count)
                .FirstOrDefault(c =>
                {
                    // GetParameters is called again for each candidate that passed the count
                    // filter. Each candidate is therefore tested on its own parameter list.
                    ParameterInfo[] pars = c.GetParameters();
                    // Each parameter is checked against the whole list independently, so one
                    // listed type can satisfy more than one parameter. The loop never runs empty,
                    // because the count filter guarantees four or five parameters.
                    foreach(ParameterInfo p in pars)
                    {
                        // The test is t.IsAssignableFrom(p.ParameterType). A parameter matches
                        // when its type is a listed type or derives from one, so a more specific
                        // model type also matches typeof(T).
                        if (!ctrParameterTypes.Any(t => t.IsAssignableFrom(p.ParameterType)))
                        {
                            // The first parameter with no assignable listed type rejects the
                            // candidate; the rest of its parameters are not checked.
                            return false;
                        }
                    }
                    
                    // Reached only when every parameter found a matching listed type, which makes
                    // this the constructor FirstOrDefault returns.
                    return true;
                });
        }

        /// <summary>
        /// Both GetMobileOperationLogic overloads call this first, so every public entry point
        /// passes through it. The check looks only at whether the key exists, not at which class it
        /// maps to or whether that class has a usable constructor.
        /// </summary>
        private static void EnsureOperationTypeIsRegistered(OperationTypeEnum operationType)
        {
            // Keys compare by enum value. Two enum names with the same underlying number are
            // therefore the same key, and mapping either one registers both.
            if (!_mobileOperations.ContainsKey(operationType))
            {
                // The "G" format gives the enum member name, or the number when the value is not a
                // defined member.
                throw new InvalidOperationException("The operation type '" + operationType.ToString("G") + "' does not exist.");
            }
        }
    }
}
