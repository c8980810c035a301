using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Services;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    // Creamos una clase extensible para encapsular ciertos comportamientos fuertemente acoplados específicos de cada servicio y que cuando se
    // añada, se pueda añadir fácilmente un nuevo tipo de servicio simplemente añadiendo su correspondiente línea a la factoría.
    /// <summary>
    /// This class is to manage the bit fields for all FastConfig services and every method developed here must be used
    /// from ServiceEntity extended class. Otherwise, ServiceBitFieldsManager static property of this class should not be null.
    /// </summary>
    public static class ServiceLogicExtensionMethods
    {
        #region Bit Fields management

        /// <summary>
        /// Holds the manager used by every bit-field query below. It is null until BootStrap runs,
        /// so any of those methods called earlier throws NullReferenceException instead of
        /// returning a flag.
        /// </summary>
        public static IServiceBitFieldsManager ServiceBitFieldsManager { get; private set; }

        /// <summary>
        /// Must run once at startup, before any bit-field query. A later call replaces the manager
        /// for every caller, because the property is static and shared.
        /// </summary>
        public static void BootStrap(this IServiceBitFieldsManager serviceBitFieldsManager)
        {
            // Rejecting null here makes a bad bootstrap fail at startup. Otherwise the null would
            // only surface later, at the first flag query.
            if (serviceBitFieldsManager == null)
                throw new ArgumentNullException(nameof(serviceBitFieldsManager));

            // The setter is private, so this is the only place the manager can be assigned.
            ServiceBitFieldsManager = serviceBitFieldsManager;
        }

        #endregion

        /// <summary>
        /// Gets the Logic instance for the service
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The Logic instance for the service</returns>
        internal static ServiceLogicBaseClass GetLogic(this ServiceEntity service)
        {
            // The logic is looked up from ServiceType on every call, not cached on the service.
            // Changing a service's type therefore changes which rules apply to it from the next
            // call on. A null service throws NullReferenceException here.
            return ServiceFactory.Instance.GetServiceLogic(service.ServiceType);
        }

        /// <summary>
        /// Get the service category in charge to assign the correct color for the service depending to it
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="handledNotAssignedAsAssigned">Indicates if NotAssigned State have to be handled as Assigned state or not</param>
        /// <returns>The category for coloring the service</returns>
        public static string GetColorCategory(this ServiceEntity service, bool handledNotAssignedAsAssigned = false)
        {
            // The caller's flag is passed through unchanged. Any treatment of NotAssigned as
            // Assigned is decided by the type's logic.
            return service.GetLogic().GetColorCategory(service, handledNotAssignedAsAssigned);
        }

        /// <summary>
        /// Gets the service image identifier
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Service image identifier</returns>
        public static string GetImageId(this ServiceEntity service)
        {
            return service.GetLogic().GetImageId(service);
        }

        /// <summary>
        /// Gets the number of tries formatted
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The number of tries formatted</returns>
        public static string GetCompletionTriesFormatted(this ServiceEntity service)
        {
            return service.GetLogic().GetCompletionTriesFormatted(service);
        }

        /// <summary>
        /// Ask if the passed service definition allows multiple services from the server.
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="serviceReturnTypesList">List of service return types</param>
        /// <returns>Boolean indicating if the service allows multiple services.</returns>
        public static Task<bool> AllowsMultipleServices(this ServiceEntity service, IServiceReturnTypes serviceReturnTypesList)
        {
            // This goes straight to the bit-field manager and skips the per-type logic, so the
            // answer depends on the bootstrapped manager and not on ServiceType.
            return ServiceBitFieldsManager.AllowsMultipleServicesAsync(service, serviceReturnTypesList);
        }

        // **************************************************
        // GEOFENCE
        // **************************************************

        /// <summary>
        /// Check if service allows geofence
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if service allows geofence</returns>
        public static Task<bool> AllowGeofence(this ServiceEntity service)
        {
            // The geofence permission comes from the type's logic and not from the bit-field
            // manager, so the two sources of flags are not interchangeable.
            return service.GetLogic().AllowsGeofence(service);
        }

        /// <summary>
        /// Gets the geofence radius of the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Geofence radius</returns>
        public static Task<int> GetGeofenceRadiusAsync(this ServiceEntity service)
        {
            return service.GetLogic().GetGeofenceRadiusAsync(service);
        }

        /// <summary>
        /// Management of service(s) deletion
        /// </summary>
        /// <param name="service">Service deleted</param>
        public static async Task ServiceDeletedAsync(this ServiceEntity service)
        {
            // The deletion work is awaited here, so any exception from the type's logic reaches
            // the caller.
            await service.GetLogic().ServiceDeletedAsync(service);
        }

        /// <summary>
        /// Check if must notify when a service is changed from another franchise.
        /// </summary>
        /// <param name="localService">Local service</param>
        /// <param name="updatedService">New service</param>
        /// <returns>True if must notify the franchise change.</returns>
        public static Task<bool> MustNotifyChangeFromFranchiseAsync(this ServiceEntity localService, ServiceEntity updatedService)
        {
            // This two-argument overload compares a local copy with an incoming one. The logic is
            // chosen from the local service's type, so a type change in updatedService does not
            // change which rules decide.
            return localService.GetLogic().MustNotifyChangeFromFranchiseAsync(localService, updatedService);
        }

        /// <summary>
        /// Check if must notify when a service is changed from another franchise.
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if must notify the franchise change.</returns>
        public static Task<bool> MustNotifyChangeFromFranchiseAsync(this ServiceEntity service)
        {
            // This single-service overload has no updated copy to compare with. Its result can
            // differ from the two-argument overload for the same service.
            return service.GetLogic().MustNotifyChangeFromFranchiseAsync(service);
        }

        /// <summary>
        /// Check if RouteStep should be invalidated
        /// </summary>
        /// <param name="localService">Local service</param>
        /// <param name="updatedService">New service</param>
        /// <returns>True if must invalidate stop.</returns>
        public static bool MustInvalidateRouteStop(this ServiceEntity localService, ServiceEntity updatedService)
        {
            // The logic comes from the local service's type, not from the updated one.
            return localService.GetLogic().MustInvalidateRouteStop(localService, updatedService);
        }

        /// <summary>
        /// Checks if the passed service is assigned
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the passed service is assigned</returns>
        public static bool IsAssignedToCurrentUser(this ServiceEntity service)
        {
            // By default the service state is part of the check. Use the overload with true to
            // judge assignment alone.
            return service.IsAssignedToCurrentUser(false);
        }

        /// <summary>
        /// Checks if the passed service is assigned
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="ignoreServiceState">True to not check service state condition</param>
        /// <returns>True if the passed service is assigned</returns>
        public static bool IsAssignedToCurrentUser(this ServiceEntity service, bool ignoreServiceState)
        {
            // When ignoreServiceState is true, only the assignment is checked and the service
            // state is not.
            return service.GetLogic().IsAssignedToCurrentUser(service, ignoreServiceState);
        }

        /// <summary>
        /// Check if the service can be assigned
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service can be assigned</returns>
        public static bool CanBeAssigned(this ServiceEntity service)
        {
            return service.GetLogic().CanBeAssigned(service);
        }

        /// <summary>
        /// Checks if has a franchise counterpart
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if has franchise coutnerpart</returns>
        public static bool HasCorrectedFranchise(this ServiceEntity service)
        {
            // The result comes entirely from the type's logic. Nothing in this file reads
            // franchise data.
            return service.GetLogic().HasCorrectedFranchise(service);
        }

        /// <summary>
        /// Gets the reembursement of the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The reembursement</returns>
        public static decimal GetReembursementAbs(this ServiceEntity service)
        {
            // This variant returns the absolute amount. Use GetReembursement where the sign
            // matters.
            return service.GetLogic().GetReembursementAbs(service);
        }

        /// <summary>
        /// Gets the reembursement of the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The reembursement</returns>
        public static decimal GetReembursement(this ServiceEntity service)
        {
            // This is the signed amount, unlike GetReembursementAbs.
            return service.GetLogic().GetReembursement(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the user must select the shipping cost
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the user must select the shipping cost</returns>
        public static bool MustSelectShippingCost(this ServiceEntity service)
        {
            return service.GetLogic().MustSelectShippingCost(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the user must ask the customer identifier in valorization
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the user must ask the customer identifier</returns>
        public static bool MustAskClientIdInValorization(this ServiceEntity service)
        {
            return service.GetLogic().MustAskClientIdInValorization(service);
        }

        /// <summary>
        /// Gets a boolean indicating if the signer name is mandatory in signature
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the signer name is mandatory</returns>
        public static Task<bool> MustFillDNIInSignature(this ServiceEntity service)
        {
            // The flag is read from the DNI field set for signatures, not the photo one. Compare
            // MustFillDNIInPhoto, which reads the photo field.
            return ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.ServiceDonatBitField,
                                                         service);
        }

        /// <summary>
        ///  Ask if service input have to validate fiscal id
        /// </summary>
        /// <param name="service">service</param>
        /// <returns>True if we must validate fiscal id</returns>
        public static Task<bool> MustValidateFiscalIdAsync(this ServiceEntity service)
        {
            // This reads from the sign-types bit set, not the obligatory-fields set used by the
            // DNI checks.
            return ServiceBitFieldsManager.GetFieldValue(SignTypesAllowedEnum.MustValidateFiscalIdOnSignature,
                                                         service);
        }

        /// <summary>
        /// Gets a boolean indicating if the signer name is mandatory in photo
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the signer name is mandatory</returns>
        public static Task<bool> MustFillDNIInPhoto(this ServiceEntity service)
        {
            // Same check as MustFillDNIInSignature, but read from the photo field.
            return ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.ServiceFotoBitField,
                                                         service);
        }

        /// <summary>
        /// Gets a boolean indicating if the user can use the Payment Module (Mymoid)
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if user can use the payment module</returns>
        public static Task<bool> MyMoidPaymentIsAllowed(this ServiceEntity service)
        {
            // The permission comes only from the service's bit field, so no per-type logic can
            // override it.
            return ServiceBitFieldsManager.GetFieldValue(AllowedFieldsEnum.ServiceModuleDePagamentoBitField,
                                                         service);
        }

        /// <summary>
        /// Gets the assistant capture definitions for the current service if it has some. If the passed parameter
        /// is null then the selected assistant will be taken
        /// </summary>
        /// <param name="service">service</param>
        /// <param name="assistantLogic">The assistant logic to use. If null is passed the selected assistant will be taken</param>
        /// <returns>The list of AssistantCapture that must be captured, or An empty list if there is no captures defined</returns>
        public static Task<IEnumerable<AssistantCapture>> GetAssistantCaptureDefinitionsAsync(this ServiceEntity service,
                                                                                              AssistantLogic assistantLogic)
        {
            // A null assistantLogic is passed through as null. Any choice of the selected
            // assistant happens inside the manager.
            return ServiceBitFieldsManager.GetAssistantCaptureDefinitionsAsync(service, assistantLogic);
        }

        /// <summary>
        /// Checks if can reject new offers
        /// </summary>
        /// <param name="service">service</param>
        /// <returns>True if can reject service offers</returns>
        public static bool CanRejectOffers(this ServiceEntity service)
        {
            return service.GetLogic().CanRejectOffers(service);
        }
        /// <summary>
        /// Change the finalized state of the service
        /// </summary>
        /// <param name="service">service</param>
        /// <param name="execution">Execution of the service</param>
        /// <param name="notes">Notes of the service</param>
        /// <returns>Task of the async process</returns>
        public static Task ChangeFinalizedStateAsync(this ServiceEntity service, ServiceExecution execution, string notes)
        {
            // Only execution and notes reach the logic. The service serves just to pick the logic
            // by its type, so any per-service data must already be in execution.
            return service.GetLogic().ChangeFinalizedStateAsync(execution, notes);
        }
        /// <summary>
        /// Gets a model for service params finalization
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="operationExecution">Current operation DT Info</param>
        /// <param name="executionInfo">Edited execution info</param>
        /// <returns>A MobileOperationFinalizeServiceModel model used for finalize the service, null on error</returns>
        public static Task<MobileOperationFinalizeServiceModel> GetExecutionParamsAsync(this ServiceEntity service,
                                                                                        OperationExecution operationExecution,
                                                                                        ServiceExecution executionInfo)
        {
            // Note the argument order: the logic takes the service last, unlike most calls in this
            // file.
            return service.GetLogic().GetExecutionParamsAsync(operationExecution, executionInfo, service);
        }
        /// <summary>
        /// Gets the completed operation type
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="executionMode">Execution mode</param>
        /// <param name="partial">Type partial</param>
        /// <returns>The completed operation type</returns>
        public static OperationTypeEnum GetCompletedOperationType(this ServiceEntity service, 
                                                                  ExecutionModeEnum executionMode, 
                                                                  bool partial)
        {
            // The service itself is not passed. The result depends only on its type, the execution
            // mode and the partial flag.
            return service.GetLogic().GetCompletedOperationType(executionMode, partial);
        }
        /// <summary>
        /// Process the execution returns of a service marking the non processed as not returnable
        /// </summary>
        /// <param name="service">The service which processing the service returns</param>
        /// <param name="execution">The operation execution containing the executed services and their returns</param>
        /// <returns>The choice about the unconfirmed services return</returns>
        public static Task<UnconfirmedServicesReturnEnum> ProcessExecutionReturnsAsync(this ServiceEntity service, OperationExecution execution)
        {
            // The choice returned here is meant to be passed on to ProcessUnconfirmedServicesAsync
            // for the same execution.
            return service.GetLogic().ProcessExecutionReturnsAsync(service, execution);
        }
        /// <summary>
        /// Process unconfirmed parent and child services depending on service flags, if it is not returned, and user's choice
        /// </summary>
        /// <param name="service">The service which processing the unconfirmed services</param>
        /// <param name="execution">The operation execution containing the executed services and their returns</param>
        /// <param name="unconfirmedServicesReturn">The user's choice about the unconfirmed services</param>
        /// <returns>True if service can be finalized, false otherwise</returns>
        public static Task<bool> ProcessUnconfirmedServicesAsync(
            this ServiceEntity service,
            OperationExecution execution,
            UnconfirmedServicesReturnEnum unconfirmedServicesReturn)
        {
            // A false result means the service must not be finalized yet.
            return service.GetLogic().ProcessUnconfirmedServicesAsync(service, execution, unconfirmedServicesReturn);
        }

        /// <summary>
        /// Registers an issue (new anomaly) associated to the service
        /// </summary>
        /// <param name="parentService">The service associated to the issue (first in list if the service was grouped).</param>
        /// <param name="issueInfo">Issue info</param>
        /// <param name="detailItemsValues">List of details selected for the issue</param>
        /// <param name="volumesParameter">The value of capture parameter with volumes management</param>
        /// <param name="volumeId">The volume Id (only mandatory for services of picking type)</param>
        /// <returns>Result of finish execution process</returns>
        public static Task<FinishExecutionResultEnum> RegisterIssueAsync(this ServiceEntity parentService,
                                                                         IssueSave issueInfo,
                                                                         Dictionary<string, AnomalyItemOutput> detailItemsValues,
                                                                         string volumesParameter,
                                                                         string volumeId = "")
        {
            // volumeId defaults to an empty string. Picking services need a real id, while other
            // types may leave it out.
            return parentService.GetLogic().RegisterIssueAsync(parentService, issueInfo, detailItemsValues,
                                                               volumesParameter, volumeId);
        }
        /// <summary>
        /// Gets a boolean indicating if the service allows manually inputting the signer name
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if it allows to manually input the signer name</returns>
        public static Task<bool> MustSetSignerNameManually(this ServiceEntity service)
        {
            // This is the signature variant. The photo signature has its own field, read by the
            // next method.
            return ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.ServiceSignatureNombrePropiaBitField, service);
        }

        /// <summary>
        /// Gets a boolean indicating if the service allows manually inputting the signer name in photo signature
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if it allows to manually input the signer name in photo signature</returns>
        public static Task<bool> MustSetSignerNameManuallyInPhotoSignature(this ServiceEntity service)
        {
            // This is separate from MustSetSignerNameManually, so the two signature kinds can be
            // configured differently.
            return ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.ServiceFotoSignatureNombrePropiaBitField, service);
        }

        /// <summary>
        /// Gets a boolean indicating if the signer name is blocked by titular field
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if it is blocked to titular</returns>
        public static Task<bool> IsSignerNameBlockedToTitular(this ServiceEntity service)
        {
            // This reads the titular field, which sits beside the manual-name field above. The two
            // are queried separately, so a caller may need to check both.
            return ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.ServiceSignatureNombreTitularBitField, service);
        }

        /// <summary>
        /// Gets a boolean indicating if the service allows manually inputting the signer type
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if it allows to manually input the signer type</returns>
        public static Task<bool> MustSelectSignerType(this ServiceEntity service)
        {
            return ServiceBitFieldsManager.GetFieldValue(ObligatoryFieldsEnum.ServiceTipoFirmanteBitField,
                                                         service);
        }

        /// <summary>
        /// Gets the max size for signer name
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The signer name max size</returns>
        public static int GetSignerNameMaxSize(this ServiceEntity service)
        {
            // The maximum length depends on the service type. Validate input against this value
            // rather than a fixed constant.
            return service.GetLogic().GetSignerNameMaxSize(service);
        }

        /// <summary>
        /// Gets the signer name for photo signature
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The signer name of the photo signature</returns>
        public static string GetPhotoSignerName(this ServiceEntity service)
        {
            // A single name for the photo signature, whereas GetSignatureSignerName returns a
            // list.
            return service.GetLogic().GetPhotoSignerName(service);
        }

        /// <summary>
        /// Gets all signer name
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The list of signer names</returns>
        public static List<string> GetSignatureSignerName(this ServiceEntity service)
        {
            // A list, because a signature may offer several signer names.
            return service.GetLogic().GetSignatureSignerName(service);
        }

        /// <summary>
        /// Gets the "Mail" signer name (used throughout ALVIVO)
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Mail signer name</returns>
        public static string GetMailSignerName(this ServiceEntity service)
        {
            // No service data reaches the logic, so the value depends only on the service type.
            return service.GetLogic().GetMailSignerName();
        }

        /// <summary>
        /// Gets the "No signature" signer name (used throughout ALVIVO)
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>No signature signer name</returns>
        public static string GetNoSignatureSignerName(this ServiceEntity service)
        {
            // Like GetMailSignerName, this depends only on the service type.
            return service.GetLogic().GetNoSignatureSignerName();
        }

        /// <summary>
        /// Gets the Citibox signer name (used throughout ALVIVO)
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>CitiBox signer name</returns>
        public static string GetCitiboxSignerName(this ServiceEntity service)
        {
            // Like GetMailSignerName, this depends only on the service type. Note that the logic
            // method spells it CitiBox.
            return service.GetLogic().GetCitiBoxSignerName();
        }
        /// <summary>
        /// Gets a boolean value indicating if the service is on overdue
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service is on overdue</returns>
        /// <remarks>Default time stamp</remarks>
        public static bool IsOverdue(this ServiceEntity service)
        {
            // The current time goes through DateTimeExtensions.GetCurrentDateTime rather than
            // DateTime.Now directly, so it matches the clock used elsewhere. Pass a time to the
            // overload for repeatable checks.
            return service.IsOverdue(DateTimeExtensions.GetCurrentDateTime(DateTime.Now));
        }

        /// <summary>
        /// Gets a boolean value indicating if the service is on overdue
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the service is on overdue</returns>
        public static bool IsOverdue(this ServiceEntity service, DateTime currentDate)
        {
            // Deadline checks take the time as a parameter, so one "now" can be shared across a
            // whole list and give consistent results.
            return service.GetLogic().IsOverdueService(service, currentDate);
        }
        /// <summary>
        /// Gets a boolean value indicating if the service is in reopened state
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the state of the service is reopened</returns>
        public static bool IsInReopenedState(this ServiceEntity service)
        {
            return service.GetLogic().IsInReopenedState(service);
        }
        /// <summary>
        /// Gets a value indicating whether the service to update should be updated or not
        /// </summary>
        /// <param name="localService">The local service</param>
        /// <param name="updatedService">Service to update</param>
        /// <returns>True if the service can be updated, false otherwise</returns>
        public static bool IsUpdatable(this ServiceEntity localService, ServiceEntity updatedService)
        {
            // The local service's type picks the rules. Returning false means the incoming copy
            // must not overwrite the local one.
            return localService.GetLogic().IsUpdatable(localService, updatedService);
        }
        /// <summary>
        /// Gets a boolean value indicating if the service is an assigned service or a new service
        /// </summary>
        /// <param name="service">Local service</param>
        /// <returns>True if the service is an assigned service or a new service</returns>
        public static bool IsNewOrUpdated(this ServiceEntity service)
        {
            return service.GetLogic().IsNewOrUpdated(service);
        }
        /// <summary>
        /// Gets the current state of the service for the file name
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The current state of the service for the file name</returns>
        public static Task<string> GetCurrentStateForFilenameAsync(this ServiceEntity service)
        {
            // Asynchronous because the state text may need a lookup.
            return service.GetLogic().GetCurrentStateForFileNameAsync(service);
        }
        /// <summary>
        /// Gets a boolean value indicating if the service is a waiting service
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="allStates">List of all states</param>
        /// <param name="allStateParameters">List of all states parameters</param>
        /// <returns>True if the service is a waiting service</returns>
        public static Task<bool> IsWaitingAsync(this ServiceEntity service,
                                                IEnumerable<States> allStates,
                                                IEnumerable<StateParameters> allStateParameters)
        {
            // The caller supplies the state lists, so a batch can load them once and reuse them.
            return service.GetLogic().IsWaitingAsync(service, allStates, allStateParameters);
        }

        /// <summary>
        /// Gets a boolean value indicating if the passed service must be assigned to be executed
        /// </summary>
        /// <param name="service">The service to check</param>
        /// <returns>True if the service must be  assigned, false otherwise</returns>
        public static bool MustBeAssigned(this ServiceEntity service)
        {
            return service.GetLogic().MustBeAssigned(service);
        }

        /// <summary>
        /// Ask if service input has to capture a document
        /// </summary>
        /// <param name="service">service</param>
        /// <returns>True if we must capture a document</returns>
        public static Task<bool> HasDocumentCapture(this ServiceEntity service)
        {
            // This goes through the bit-field manager, like the other capture and field flags.
            return ServiceBitFieldsManager.HasDocumentCapture(service);
        }

        /// <summary>
        /// Ask if service input is finalized
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if service is finalized</returns>
        public static bool IsFinalized(this ServiceEntity service)
        {
            return service.GetLogic().IsFinalized(service);
        }

        /// <summary>
        /// Ask if service is marked as deleted in server
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if service is marked as deleted</returns>
        public static bool IsDeleted(this ServiceEntity service)
        {
            // This reflects the server's deletion mark. Local deletion handling is done by
            // ServiceDeletedAsync.
            return service.GetLogic().IsDeleted(service);
        }
        /// <summary>
        /// Checks if a service allow muliple services with document capture
        /// </summary>
        /// <param name="service">Service to check</param>
        /// <returns>True if a service allow muliple services with document capture</returns>
        public static Task<bool> AllowMultipleServiceWithDocumentCapture(this ServiceEntity service)
        {
            // Another bit-field query; it throws before BootStrap like the others.
            return ServiceBitFieldsManager.AllowMultipleServiceWithDocumentCapture(service);
        }
        /// <summary>
        /// Gets a boolean indicating if the service has a point corner
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>True if the service has a point corner, false otherwise</returns>
        public static bool HasPointCorner(this ServiceEntity service)
        {
            return service.GetLogic().HasPointCorner(service);
        }
        /// <summary>
        /// Gets the identifier of the point corner which is associate to the service
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The point corner identifier associated to the service, empty string otherwise.</returns>
        public static string GetPointCornerCode(this ServiceEntity service)
        {
            // Returns an empty string, not null, when there is no point corner.
            return service.GetLogic().GetPointCornerCode(service);
        }
        /// <summary>
        /// Gets the type of the point which is associate to the service
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The type of the point associated to the service, empty string otherwise.</returns>
        public static string GetPointCornerType(this ServiceEntity service)
        {
            // Returns an empty string, not null, when there is no point corner.
            return service.GetLogic().GetPointCornerType(service);
        }

        /// <summary>
        /// This is the image that goes with GetDetailMainInfoAsync, and it comes from the same type
        /// logic.
        /// </summary>
        public static Task<string> GetDetailMainInfoImageIdAsync(this ServiceEntity service)
        {
            return service.GetLogic().GetDetailMainInfoImageIdAsync(service);
        }
        /// <summary>
        /// Get service main information
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="online">If the application is online</param>
        /// <param name="pointCorners">List of point corners</param>
        /// <param name="states">List of states</param>
        /// <returns>Service main info</returns>
        public static Task<string> GetDetailMainInfoAsync(this ServiceEntity service, 
                                                          bool online, 
                                                          IEnumerable<PointCorner> pointCorners, 
                                                          IEnumerable<States> states)
        {
            // The caller supplies the point corners and states, so nothing is reloaded per service
            // when a list is rendered. online changes the text produced.
            return service.GetLogic().GetDetailMainInfoAsync(service, online, pointCorners, states);
        }
        /// <summary>
        /// Gets the text to display as detail source
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="online">If the application is online</param>
        /// <returns>The detail source text</returns>
        public static Task<string> GetDetailSourceAsync(this ServiceEntity service, bool online)
        {
            // online is passed on so the text can differ between online and offline.
            return service.GetLogic().GetDetailSourceAsync(service, online);
        }
        /// <summary>
        /// Gets the image identifier to display as detail source
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The detail source image identifier</returns>
        public static Task<string> GetDetailSourceImageIdAsync(this ServiceEntity service)
        {
            return service.GetLogic().GetDetailSourceImageIdAsync(service);
        }
        /// <summary>
        /// Gets the text to display as detail destination
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="online">If the application is online</param>
        /// <returns>The detail destination text</returns>
        public static Task<string> GetDetailDestinationAsync(this ServiceEntity service, bool online)
        {
            return service.GetLogic().GetDetailDestinationAsync(service, online);
        }
        /// <summary>
        /// Gets the image identifier to display as detail destination
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The detail destination image identifier</returns>
        public static Task<string> GetDetailDestinationImageIdAsync(this ServiceEntity service)
        {
            return service.GetLogic().GetDetailDestinationImageIdAsync(service);
        }
        /// <summary>
        /// Gets the text to display as detail auxiliary info
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="online">If the application is online</param>
        /// <returns>The detail auxiliary info text</returns>
        public static Task<string> GetDetailAuxiliaryInfoAsync(this ServiceEntity service, bool online)
        {
            return service.GetLogic().GetDetailAuxiliaryInfoAsync(service, online);
        }
        /// <summary>
        /// Gets the text to display as detail auxiliary info's image
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The detail auxiliary image info text</returns>
        public static Task<string> GetDetailAuxiliaryImageIdAsync(this ServiceEntity service)
        {
            // The extension is named ...Async, but the logic method it calls has no Async suffix.
            // It still returns a Task.
            return service.GetLogic().GetDetailAuxiliaryInfoImageId(service);
        }

        /// <summary>
        /// Gets the text to display as detail volumes info
        /// </summary>
        /// <param name="service">The service</param>
        /// <param name="volume">Volume</param>
        /// <param name="statesList">List of states</param>
        /// <returns>The detail volumes info text</returns>
        public static Task<string> GetDetailVolumesInfoAsync(this ServiceEntity service, Volume volume, IEnumerable<States> statesList)
        {
            // The volume is described together with its state, resolved from the supplied states
            // list.
            return service.GetLogic().GetDetailVolumesInfoAsync(service, volume, statesList);
        }
        /// <summary>
        /// Gets the datetime of the waiting state of the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="allStates">List of all states</param>
        /// <param name="allStateParameters">List of all states parameters</param>
        /// <returns>The datetime of the waiting state</returns>
        public static Task<DateTime> WaitingDatetimeAsync(this ServiceEntity service,
                                                          IEnumerable<States> allStates,
                                                          IEnumerable<StateParameters> allStateParameters)
        {
            // This uses the same inputs as IsWaitingAsync. Call it only for services that are
            // waiting.
            return service.GetLogic().WaitingDatetimeAsync(service, allStates, allStateParameters);
        }
        /// <summary>
        /// Gets the address of the customer getting the non documented state message if the service is non documented
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Customer address</returns>
        public static string GetCustomerAddress(this ServiceEntity service)
        {
            // A non-documented service has no meaningful address, so its state description is
            // shown in place of one.
            if (service.IsNonDocumented())
                return service.GetNonDocumentedStateDescription();

            // The street is trimmed. A null street gives null and does not throw.
            return service.CustomerAddressStreet?.Trim();
        }

        /// <summary>
        /// Gets destination department
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Destination department</returns>
        public static string GetDestinationDepartment(this ServiceEntity service)
        {
            // Which department is returned depends on the service type.
            return service.GetLogic().GetDestinationDepartment(service);
        }

        /// <summary>
        /// Gets origin department
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Origin department</returns>
        public static string GetOriginDepartment(this ServiceEntity service)
        {
            return service.GetLogic().GetOriginDepartment(service);
        }
        /// <summary>
        /// Gets the collect type formatted
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Collect type formatted</returns>
        public static string GetFormattedCollectType(this ServiceEntity service)
        {
            return service.GetLogic().GetFormattedCollectType(service);
        }

        /// <summary>
        /// Gets the reembursement of the service formatted
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Reembursement formatted</returns>
        public static string GetFormattedReembursement(this ServiceEntity service)
        {
            // This is the display form. Use GetReembursement for arithmetic.
            return service.GetLogic().GetFormattedReembursement(service);
        }
        /// <summary>
        /// Gets the notes of the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Notes of the service</returns>
        public static string GetNotes(this ServiceEntity service)
        {
            return service.GetLogic().GetNotes(service);
        }
        /// <summary>
        /// Gets the notes of the issue
        /// </summary>
        /// <param name="service">service</param>
        /// <returns>The issue information</returns>
        public static Task<string> GetIssueNotesAsync(this ServiceEntity service)
        {
            // Asynchronous, unlike GetNotes, because issue notes come from a lookup.
            return service.GetLogic().GetIssueNotesAsync(service);
        }
        /// <summary>
        /// Checks if the service has issue(s)
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service has issue(s)</returns>
        public static bool HasIssue(this ServiceEntity service)
        {
            return service.GetLogic().HasIssue(service);
        }
        /// <summary>
        /// Gets a boolean value indicating if the passed service is compatible with the selected service type.
        /// </summary>
        /// <remarks>
        /// Compatibility is checked depending on selected service implementation type and service type provided.
        /// </remarks>
        /// <param name="service">The service</param>
        /// <param name="serviceType">Service type</param>
        /// <returns>True if the logic of the service is compatible with the passed service type</returns>
        public static bool IsServiceTypeCompatible(this ServiceEntity service, ServiceTypeEnum serviceType)
        {
            // Only the type is passed. The answer says whether this service's logic accepts
            // serviceType, whatever the service's own type is.
            return service.GetLogic().IsServiceTypeCompatible(serviceType);
        }

        /// <summary>
        /// Gets the non documented state description of the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The non documented state description</returns>
        public static string GetNonDocumentedStateDescription(this ServiceEntity service)
        {
            // GetCustomerAddress also depends on this, for non-documented services.
            return service.GetLogic().GetNonDocumentedStateDescription(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the service is a delivery
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service is a delivery, false otherwise</returns>
        public static bool IsDeliveryType(this ServiceEntity service)
        {
            return service.GetLogic().IsDeliveryType(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the service is a pickup
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service is a pickup, false otherwise</returns>
        public static bool IsPickingType(this ServiceEntity service)
        {
            return service.GetLogic().IsPickingType(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the service is a non documented
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service is a non documented, false otherwise</returns>
        public static bool IsNonDocumented(this ServiceEntity service)
        {
            // GetCustomerAddress checks this first, so it decides whether an address or a state
            // text is shown.
            return service.GetLogic().IsNonDocumented(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the service is allowed to finished, or it is not allowed because it is a
        /// non-documented service, or non existing service.
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service is allowed to finish, false if service is non-documented or it is not present in current operation.</returns>
        public static bool IsServiceTypeAllowedToFinish(this ServiceEntity service)
        {
            // False for non-documented services and for services not present in the current
            // operation.
            return service.GetLogic().IsServiceTypeAllowedToFinish(service);
        }

        /// <summary>
        /// Gets the name of the source customer, address alias, address street, address ZIP code and address location formatted
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The name of the source customer, address alias, address street, address ZIP code and address location formatted</returns>
        public static string GetFormattedDetailSourceCustomerName(this ServiceEntity service)
        {
            return service.GetLogic().GetFormattedDetailSourceCustomerName(service);
        }
        /// <summary>
        /// Gets the name of the destination customer, address alias, address street, address ZIP code and address location formatted
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The name of the destination customer, address alias, address street, address ZIP code and address location formatted</returns>

        public static string GetFormattedDetailDestinationCustomerName(this ServiceEntity service)
        {
            return service.GetLogic().GetFormattedDetailDestinationCustomerName(service);
        }

        /// <summary>
        /// Gets formatted the primary contact of the customer
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Formatted primary contact</returns>
        public static string GetPrimaryCustomerContact(this ServiceEntity service)
        {
            return service.GetLogic().GetPrimaryCustomerContact(service);
        }

        /// <summary>
        /// Gets customer address street depending on the type and ensuring that doesn't return empty string but null
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Depending on service type, the customer street, origin street or destination street without empty strings</returns>
        public static string GetCustomerAddressStreet(this ServiceEntity service)
        {
            // Returns null rather than an empty string when no street is set, so callers can test
            // for null alone.
            return service.GetLogic().GetCustomerAddressStreet(service);
        }

        /// <summary>
        /// Gets customer address location depending on the type
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Depending on service type, the customer location, origin location or destination location</returns>
        public static string GetCustomerAddressLocation(this ServiceEntity service)
        {
            return service.GetLogic().GetCustomerAddressLocation(service);
        }

        /// <summary>
        /// Gets customer address ZIP code depending on the type
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>Depending on service type, the customer ZIP code, origin ZIP code, or destination ZIP code</returns>
        public static string GetCustomerAddressZipCode(this ServiceEntity service)
        {
            return service.GetLogic().GetCustomerAddressZipCode(service);
        }
        /// <summary>
        /// Service signing on parcial status is not permited
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if service signing on partial state is not permited, false if otherwise</returns>
        public static Task<bool> PartialServiceNotAllowed(this ServiceEntity service)
        {
            // The flag is read from SignTypesAllowedEnum.PartialServiceEnabled in the sign-types
            // bit set.
            return ServiceBitFieldsManager.GetFieldValue(SignTypesAllowedEnum.PartialServiceEnabled, service);
        }
        /// <summary>
        /// Service signing with remaining volumes is not permited
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if service signing with remaining volume the status is not permited</returns>
        public static Task<bool> ServiceWithUnreadVolumesNotAllowed(this ServiceEntity service)
        {
            // When true, the service cannot be signed until every volume has been read.
            return ServiceBitFieldsManager.GetFieldValue(SignTypesAllowedEnum.AllVolumesMustBeReadWhenSigning,
                                                         service);
        }

        /// <summary>
        /// Gets the volumes management mode. Can be Standard, Advanced or none of them.
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The volumes management for the passed service</returns>
        public static async Task<VolumesManagementEnum> GetVolumesManagement(this ServiceEntity service)
        {
            // The result is Standard, Advanced or none. Volume lists depend on it.
            return await ServiceBitFieldsManager.GetVolumesManagementAsync(service);
        }

        /// <summary>
        /// Gets the volumes to read for the passed service. The result can be an empty volume list if the current
        /// volumes management is none.
        /// </summary>
        /// <param name="service">The service</param>
        /// <returns>The volumes of the passed service</returns>
        public static IEnumerable<Volume> GetPendingVolumes(this ServiceEntity service)
        {
            // Volumes use their own factory, VolumesFactory, not ServiceFactory. A new service
            // type must be registered there too, or it gets no volume logic.
            return VolumesFactory.GetServiceLogic(service.ServiceType).GetPendingVolumes(service);
        }

        /// <summary>
        /// Gets a volume state description
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="volumeNumber">Volume number</param>
        /// <param name="statesList">List of states</param>
        /// <returns>A volume state description</returns>
        public static Task<string> GetVolumeStateDescriptionAsync(this ServiceEntity service,
                                                                  int volumeNumber,
                                                                  IEnumerable<States> statesList)
        {
            // volumeNumber identifies the volume within this service.
            return service.GetLogic().GetVolumeStateDescriptionAsync(service, volumeNumber, statesList);
        }
        /// <summary>
        /// Gets the total volumes number of this service
        /// </summary>
        /// <returns>The volumes to deliver of this service</returns>
        public static int GetVolumesToDeliver(this ServiceEntity service)
        {
            // This is a count of volumes, not the volume list. See GetPendingVolumes for the list.
            return service.GetLogic().GetVolumesToDeliver(service);
        }

        /// <summary>
        /// Gets a boolean value indicating if the service is not associate to the current route stop time
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>True if the service is not associate to the current route stop time, false otherwise.</returns>
        public static bool CanBeExecutedAtAnyTime(this ServiceEntity service)
        {
            // True means the service is not tied to the current route stop time.
            return service.GetLogic().CanBeExecutedAtAnyTime(service);
        }

        /// <summary>
        /// Gets the time limit (last valid datetime) for execute the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="convertMinDatesToToday">If the method have to show correctly the minimumDate</param>
        /// <returns>The last valid datetime for execute the service</returns>
        public static DateTime GetTimeLimit(this ServiceEntity service, bool convertMinDatesToToday = false)
        {
            // With convertMinDatesToToday set, a minimum date is shown as today instead.
            return service.GetLogic().GetTimeLimit(service, convertMinDatesToToday);
        }
        /// <summary>
        /// Gets the time start (first valid datetime) for execute the service associated to a route
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="routeStartTime">Route Start Time</param>
        /// <returns>The first valid datetime for execute the service</returns>
        public static DateTimeOffset GetStartTimeForRoute(this ServiceEntity service, DateTimeOffset routeStartTime)
        {
            // routeStartTime is what the logic works from when the service has no start time of
            // its own.
            return service.GetLogic().GetStartTimeForRoute(service, routeStartTime);
        }
        /// <summary>
        /// Gets the time limit for execute the service associated to a route
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="routeStartTime">Route Start Time</param>
        /// <returns>The last valid time for route stop of this service, or the route start time if it is null</returns>
        public static DateTimeOffset GetEndTimeForRoute(this ServiceEntity service, DateTimeOffset routeStartTime)
        {
            // Returns routeStartTime itself when the service has no end time.
            return service.GetLogic().GetEndTimeForRoute(service, routeStartTime);
        }

        /// <summary>
        /// Gets the time limit (last valid datetime) for execute the service formatted
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="includeDate">To include date</param>
        /// <returns>The last valid datetime for execute the service formatted</returns>
        public static string GetTimeLimitFormatted(this ServiceEntity service, bool includeDate = true)
        {
            // includeDate defaults to true. Pass false to show the time only.
            return service.GetLogic().GetTimeLimitFormatted(service, includeDate);
        }
        /// <summary>
        /// Check if limit date is yesterday
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the time limit is yesterday</returns>
        public static bool IsYesterday(this ServiceEntity service, DateTime currentDate)
        {
            // All the day checks compare the time limit with currentDate. Pass the same value
            // across calls so they agree near midnight.
            return service.GetLogic().IsYesterday(service, currentDate);
        }
        /// <summary>
        /// Check if limit date is today
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the time limit is today</returns>
        public static bool IsToday(this ServiceEntity service, DateTime currentDate)
        {
            return service.GetLogic().IsToday(service, currentDate);
        }
        /// <summary>
        /// Check if limit date is tomorrow
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the time limit is tomorrow</returns>
        public static bool IsTomorrow(this ServiceEntity service, DateTime currentDate)
        {
            return service.GetLogic().IsTomorrow(service, currentDate);
        }

        /// <summary>
        /// Check if limit date is newer than tomorrow
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the time limit is newer than tomorrow</returns>
        public static bool IsNewerThanTomorrow(this ServiceEntity service, DateTime currentDate)
        {
            // "Newer than tomorrow" means the day after tomorrow or later.
            return service.GetLogic().IsNewerThanTomorrow(service, currentDate);
        }
        /// <summary>
        /// Check if limit date is older than yesterday
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the time limit is older than yesterday</returns>
        public static bool IsOlderThanYesterday(this ServiceEntity service, DateTime currentDate)
        {
            // "Older than yesterday" means two or more days before currentDate.
            return service.GetLogic().IsOlderThanYesterday(service, currentDate);
        }
        /// <summary>
        /// Check if limit date is older than today
        /// </summary>
        /// <param name="service">Service</param>
        /// <param name="currentDate">The current timestamp</param>
        /// <returns>True if the time limit is older than today</returns>
        public static bool IsOlderThanToday(this ServiceEntity service, DateTime currentDate)
        {
            return service.GetLogic().IsOlderThanToday(service, currentDate);
        }
        /// <summary>
        /// Gets the time limit start for execute the service
        /// </summary>
        /// <param name="service">Service</param>
        /// <returns>The time limit start for execute the service</returns>
        public static DateTime GetTimeLimitStart(this ServiceEntity service)
        {
            // .Value throws InvalidOperationException when the logic returns no start limit.
            // Callers must only use this where a start limit exists.
            return service.GetLogic().GetTimeStartLimit(service, false).Value;
        }
    }
}
