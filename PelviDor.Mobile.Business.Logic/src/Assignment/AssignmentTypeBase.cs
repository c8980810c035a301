using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.GpsLocationManagement;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using MvvmCross;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;


namespace PelviDor.Mobile.Business.Logic.Assignment
{
    /// <summary>
    /// Clase base para implementar la funcionalidad común a todos los tipos de asignaciones (recogidas, entregas, revisión en plataformas...)
    /// </summary>
    public abstract class AssignmentTypeBase : Model, IAssignmentType
    {
        internal class NewAssignment
        {
            public ServiceAssignment Assignment { get; set; }

            public List<string> Barcodes { get; set; }
        }

        #region Constants

        public const string IMAGEID_ASSIGNMENT_PICKING = "IMAGEID_ASSIGNMENT_PICKING";
        public const string IMAGEID_ASSIGNMENT_PICKING_UNKNOWN = "IMAGEID_ASSIGNMENT_PICKING_UNKNOWN";
        public const string IMAGEID_ASSIGNMENT_DELIVERY = "IMAGEID_ASSIGNMENT_DELIVERY";
        public const string IMAGEID_ASSIGNMENT_DELIVERY_UNKNOWN = "IMAGEID_ASSIGNMENT_DELIVERY_UNKNOWN";
        public const string IMAGEID_ASSIGNMENT_REVIEWINPLATFORM = "IMAGEID_ASSIGNMENT_REVIEWINPLATFORM";
        public const string IMAGEID_ASSIGNMENT_WITHHOLDINPLATFORM = "IMAGEID_ASSIGNMENT_WITHHOLDINPLATFORM";
        public const string IMAGEID_ASSIGNMENT_DEPARTURETOPLATFORM = "IMAGEID_ASSIGNMENT_DEPARTURETOPLATFORM";
        public const string IMAGEID_ASSIGNMENT_ARRIVALTOPLATFORM = "IMAGEID_ASSIGNMENT_ARRIVALTOPLATFORM";
        public const string IMAGEID_ASSIGNMENT_PLATFORM = "IMAGEID_ASSIGNMENT_PLATFORM";
        public const string IMAGEID_ASSIGNMENT_ARRIVALFROMPLATFORM = "IMAGEID_ASSIGNMENT_ARRIVALFROMPLATFORM";
        public const string IMAGEID_ASSIGNMENT_MARKSERVICES = "IMAGEID_ASSIGNMENT_MARKSERVICES";
        public const string IMAGEID_ASSIGNMENT_MARKSERVICES_UNKNOWN = "IMAGEID_ASSIGNMENT_MARKSERVICES_UNKNOWN";
        public const string IMAGEID_ASSIGNMENT_LOADVEHICLE                      = "IMAGEID_ASSIGNMENT_LOADVEHICLE"                     ;
        public const string IMAGEID_ASSIGNMENT_UNLOADVEHICLE                    = "IMAGEID_ASSIGNMENT_UNLOADVEHICLE"                   ;
        public const string IMAGEID_ASSIGNMENT_CONFIRM_PICKING_NO_DOCUMENTED    = "IMAGEID_ASSIGNMENT_CONFIRM_PICKING_NO_DOCUMENTED"   ;
        public const string IMAGEID_ASSIGNMENT_CONFIRM_PICKING_DOCUMENTED       = "IMAGEID_ASSIGNMENT_CONFIRM_PICKING_DOCUMENTED"   ;
        public const string IMAGEID_ASSIGNMENT_PICKANDASSIGNDELIVERIES = "IMAGEID_ASSIGNMENT_PICKANDASSIGNDELIVERIES";
        public const string IMAGEID_ASSIGNMENT_RECEIVEANDASSIGNDELIVERIES = "IMAGEID_ASSIGNMENT_RECEIVEANDASSIGNDELIVERIES";
        public const string IMAGEID_ASSIGNMENT_REMOVEPICKINGINPOINTCORNER = "IMAGEID_ASSIGNMENT_REMOVEPICKINGINPOINTCORNER";
        public const string IMAGEID_ASSIGNMENT_ARRIVALFROMPOINTCORNERORIGIN = "IMAGEID_ASSIGNMENT_ARRIVALFROMPOINTCORNERORIGIN";
        public const string IMAGEID_ASSIGNMENT_DELIVERYTWO = "IMAGEID_ASSIGNMENT_DELIVERYTWO";
        public const string IMAGEID_ASSIGNMENT_DELIVERYONE = "IMAGEID_ASSIGNMENT_DELIVERYONE";
        public const string IMAGEID_ASSIGNMENT_MARKTRANSIT = "IMAGEID_ASSIGNMENT_MARKTRANSIT";

        #endregion

        #region Public Properties

        /// <summary>
        /// Tipo de asignación
        /// </summary>
        public abstract ServiceAssignmentTypeEnum AssignmentType { get; }

        /// <summary>
        /// Texto para el campo sobre el que se leerán los códigos de barras
        /// </summary>
        public abstract string BarcodeLabel { get; }

        /// <summary>
        /// Tipo de servicio asignado, en caso de que se puedan leer códigos de barras no asociados a un servicio en remoto
        /// </summary>
        public abstract ServiceTypeEnum ServiceTypeForEmptyService { get; }

        /// <summary>
        /// Obtiene el tipo de operación móvil correspondiente a la operación de asignación
        /// </summary>
        public abstract OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented);

        /// <summary>
        /// Valida que el tipo de servicio sea admitido por el tipo de asignación
        /// </summary>
        public abstract Task<bool> ValidateServiceTypeAsync(string serviceNumber);

        /// <summary>
        /// Estado final de un servicio confirmado
        /// </summary>
        public static string ConfirmedServiceState => "#CONFIRMED#";

        /// <summary>
        /// Estado final de un servicio reabierto
        /// </summary>
        public static string ReopenedState => string.Format("{0}{1}", (int)ServiceAssignmentTypeEnum.ReopenService,
            ServiceAssignmentTypeEnum.ReopenService.ToString("G"));

        /// <summary>
        /// By default only the type itself is related. DeleteAssignmentAsync,
        /// DeleteAllAssignmentsAsync and the existing-assignment queries iterate over this list.
        /// </summary>
        public virtual IEnumerable<ServiceAssignmentTypeEnum> RelatedAssignmentTypes =>
            new List<ServiceAssignmentTypeEnum>() {AssignmentType};

        /// <summary>
        /// Indica si el tipo de asignación gestiona o no servicios no documentados.
        /// Se emplea para el manejo de códigos de barras y otras acciones.
        /// Por defecto siempre vale false
        /// </summary>
        public virtual bool HandlesNonDocumentedServices => false;

        /// <summary>
        /// Indica si el tipo de asignación gestiona la entrada o no del número de bultos.
        /// Se emplea, entre otros cosas, para el manejo de códigos de barras
        /// </summary>
        public virtual bool HandlesVolumes => true;

        /// <summary>
        /// Indica aquellos tipos de asignación en los que la lectura de un código de barras modificará el total de volúmenes del tipo de asignación
        /// </summary>
        public virtual bool BarcodeReadsChangeTotalVolumes => false;

        /// <summary>
        /// Indica si el tipo de asignación permite añadir las notas
        /// </summary>
        public virtual bool CanAddNotes => false;

        /// <summary>
        /// Indica si existe la posibilidad de añadir una consideración adicional al confirmar la operación 
        /// </summary>
        public virtual bool CanAddReason => false;

        /// <summary>
        /// Indica si el tipo de asignación permite el envío o no
        /// </summary>
        public virtual bool CanSubmit => true;

        /// <summary>
        /// Indica si el envío sólo está habilitado cuando se han leído bultos
        /// </summary>
        public virtual bool CanSubmitOnlyIfReadVolumes => false;

        /// <summary>
        /// Indica si está habilitado el envío únicamente si se ha introducido una matrícula que se considera válida.
        /// </summary>
        public virtual bool CanSubmitOnlyIfValidLicensePlate => false;

        /// <summary>
        /// Indica si la asignación mostrará o no el listado de asignaciones.
        /// Esta funcionalidad está pensada para tipos de asignación que, de forma aislada, no precisan del PEE completo y pueden facilitar así el proceso.
        /// </summary>
        public virtual bool HasAssignmentsList => true;

        /// <summary>
        /// Indica si está habilitado o no el poder seleccionar la franquicia de los envíos, ya sean documentados o sin documentar.
        /// </summary>
        public virtual bool CanSelectFranchise => false;

        /// <summary>
        /// Indica que si se puede tomar fotos
        /// </summary>
        public virtual bool CanAddPhotos => false;

        /// <summary>
        /// Indica si se puede usar la funcionalidad de expresiones habituales.
        /// </summary>
        public virtual bool CanUseUsualExpressions => false;

        /// <summary>
        /// Indica si se pueden eliminar todas las asignaciones
        /// </summary>
        public virtual bool CanDeleteAllAssignments => false;

        /// <summary>
        /// Indica si de podrá pulsar el check para la persistencia o no de los registros. 
        /// En caso de que se pulse, además, habilitará un texto que informará del motivo por el que el dato podrá almacenarse o no en la persistencia local. Este texto vendrá determinado por la propiedad CanChooseIfLocalPersistenceIsUsedDescription
        /// </summary>
        public virtual bool CanChooseIfLocalPersistenceIsUsed => false;
        public virtual string CanChooseIfLocalPersistenceIsUsedDescription => "";

        /// <summary>
        /// Indica si se aplica o no el filtrado de las asignaciones por franquicias autorizadas
        /// </summary>
        public virtual bool FilterByFranchise => false;

        /// <summary>
        /// Indica si el tipo de asignación es de aquellos que requieren la finalización de la/las asignaciones tras el envío o si simplemente se mantienen para próximos usos.
        /// </summary>
        public virtual bool MustFinishServiceAssignments => false;
        
        /// <summary>
        /// Indica si el tipo de asignación requerirá de guardar una operación móvil o no.
        /// </summary>
        public virtual bool MustCreateMobileOperation => true;
        
        /// <summary>
        /// Indica si el tipo de asignación muestra el botón y lógica de marcar servicios realizados.
        /// </summary>
        public virtual bool CanConfirmAllAssignments => false;

        /// <summary>
        /// Indica si el tipo de asignación detecta cambios en los datos de las asignaciones al realizar el envío.
        /// </summary>
        public virtual bool MustValidateChangesOnSubmit => false;

        /// <summary>
        /// Indica si la asignación debe mostrar o no el total de volúmenes leídos (tanto de forma individual por asignación como en el total).
        /// </summary>
        public virtual bool ShowsTotalVolumes => true;
        
        /// <summary>
        /// Indica si la asignación debe mostrar o no el total de servicios completados.
        /// </summary>
        public virtual bool ShowsCompleteServicesCounter => false;

        /// <summary>
        /// Inidca si la asignación debe mostrar o no el franchise origen en el item correspondiente.
        /// </summary>
        public virtual bool ShowFranchise => false;

        /// <summary>
        /// Indica si el item de la pantalla de asignación debe mostrar o no el detalle del barcode y el tipo de pick
        /// </summary>
        public virtual bool ShowsBarcodeDetails => false;

        /// <summary>
        /// Indica si el tipo de asignación debe seleccionar la operación a efectuar.
        /// </summary>
        public virtual bool MustPickOperation => false;

        /// <summary>
        /// Operaciones disponibles actualmente.
        /// </summary>
        public virtual IEnumerable<AssignmentOperation> AvailableOperations => Enumerable.Empty<AssignmentOperation>();

        /// <summary>
        /// Indica si el tipo de asignación solo debe permitir continuar si seleccionar una operación
        /// </summary>
        public virtual bool CanSubmitOnlyIfSelectedOperation => false;

        #endregion

        #region Protected Properties

        /// <summary>
        /// Asignaciones que debe asignar el tipo de asignación concreto
        /// </summary>
        protected Dictionary<string, ServiceAssignment> Assignments { get; set; }

        /// <summary>
        /// Indica que en el metodo de ProcessAssignmentsAsync no se lanzará el método al proceso de añadir nuevos servicios, siempre y cuando se quieran hacer a posterior
        /// </summary>
        protected virtual bool UpdateServicesOnAssignAdd => true;

        #endregion

        #region AssignmentType methods

        public virtual void AddAssignmentBarcode(ServiceAssignment assingment, string barcode)
        {
        }

        /// <summary>
        /// Indica si se pide confirmación al salir cuando no hay asignaciones
        /// </summary>
        public virtual bool MustAskConfirmationOnExitIfEmpty => true;

        /// <summary>
        /// Indica si la confirmación al salir sin asignaciones emplea el mensaje por defecto
        /// </summary>
        public virtual bool IsConfirmationOnExitIfEmptyDefaultMessage => true;

        /// <summary>
        /// Indica si el envío está habilitado en función de las observaciones que se hayan introducido o no. 
        /// </summary>
        public virtual bool CanSubmitOnlyIfValidNotes => false;

        /// <summary>
        /// Indica si se muestra el campo de matrícula o no
        /// </summary>
        public virtual bool CanAddLicensePlate => false;

        /// <summary>
        /// Indica si se muestra la selección de ruta o no
        /// </summary>
        public virtual bool CanAddRoute => false;

        /// <summary>
        /// Indica si la matrícula se puede introducir con el teclado (verdadero) o es obligatorio que sea por lectura del código de barras correspondiente (falso)
        /// </summary>
        public bool LicensePlateManualInput { get; set; }

        /// <summary>
        /// Mensaje de error a mostrar en caso de no haberse informado de la matrícula
        /// </summary>
        public virtual string LicensePlateErrorMessage { get;set; }
        
        /// <summary>
        /// Indica si en el envío se utilizará el icono de Aceptar
        /// </summary>
        public virtual bool ShowAcceptIconOnSubmit => false;

        /// <summary>
        /// Mensaje de error a mostrar en caso de no haberse informado de la ruta
        /// </summary>
        public virtual string RouteErrorMessage { get; set; }
        
        /// <summary>
        /// Indica si se eliminan las asignaciones del resto de envíos del mismo servicio al eliminar una asignación
        /// </summary>
        public virtual bool DeleteOnRelatedAssignmentTypes { get; }

        /// <summary>
        /// Indica si al rechazar un servicio se crea inmediatamente su operación de servicio rechazado.
        /// </summary>
        public virtual bool CreateImmeadiateMoOnServiceRefused { get; } 

        #endregion

        #region AssignmentTypeBase methods

        protected async Task<IProfileParametersList> GetProfileParametersAsync()
        {
            // The parameters are loaded on every call and the result is not cached here.
            return await ProfileParametersFactory.LoadAndGetInstanceAsync();
        }

        public virtual async Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments,
            PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            // Stored even when empty or null, so subclasses see the last set that was passed in.
            this.Assignments = assignments;

            // Nothing is queued for an empty or null set, but Assignments has already been
            // replaced.
            if (assignments == null || assignments.Count == 0)
            {
                return;
            }

            // These are deferred queries over the dictionary. Each one is evaluated again wherever
            // it is enumerated, including the Count() and Any() calls in AddServicesAsync.
            var addAssignments = assignments.Where(a => a.Value.AssingmentOperation == ServiceAssignmentOperationEnum.Add)
                .Select(a => a.Value);
            var refuseAssignments = assignments.Where(a =>
                a.Value.AssingmentOperation == ServiceAssignmentOperationEnum.Refuse).Select(a => a.Value);
            var deleteAssignments = assignments.Where(a =>
                a.Value.AssingmentOperation == ServiceAssignmentOperationEnum.Delete).Select(a => a.Value);

            var operations = await AddServicesAsync(addAssignments);
            // When refusals already produce their operation at the moment the assignment is
            // deleted, they are not queued again here; otherwise each refused service would be
            // uploaded twice.
            if (!this.CreateImmeadiateMoOnServiceRefused)
            {
                // Null operations are filtered out so that only real uploads reach the operations
                // list.
                operations.AddRange(
                    (await RefuseServicesAsync(refuseAssignments)).Where(o => o.Value != null));
                
            }

            // Reopened services produce an entry with a null operation in DeleteServicesAsync;
            // this filter drops them, so deleting a reopened service uploads nothing.
            operations.AddRange(
                (await DeleteServicesAsync(deleteAssignments)).Where(o => o.Value != null).ToList());

            // All three groups go to the operations list in one call, in the order add, refuse,
            // delete.
            await MobileOperationsList.Instance.AddListOfOperationsAsync(operations);
        }

        public virtual Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments,
            ServiceAssignmentOperationEnum assignmentOperation)
        {
            // Entries with any other operation are set aside here and removed from the caller's
            // dictionary below, so the caller's dictionary is changed in place.
            Assignments = assignments
                .Where(s => s.Value.AssingmentOperation != assignmentOperation)
                .ToDictionary(s => s.Key, s => s.Value);

            // The loop runs over the new Assignments dictionary, not the caller's one, so removing
            // keys from the caller's dictionary does not disturb the enumeration.
            foreach (var item in Assignments)
            {
                assignments.Remove(item.Key);
            }

            // The operation argument is null, and an enum parameter cannot take null, so this
            // binds to the overload taking photos and options, not back to this one. By this point
            // the caller's dictionary holds only the entries whose operation equals
            // assignmentOperation.
            return ProcessAssignmentsAsync(assignments, null);
        }

        /// <summary>
        /// Proporciona un servicio "vacío" y con datos por defecto (cuando realmente el servicio NO existe).
        /// </summary>
        /// <param name="serviceNumber">Numero de servicio (bulto, barcode, bandeja...)</param>
        /// <param name="assignedFranchise">Franquicia del servicio</param>
        /// <returns>El servicio creado. No nulo.</returns>
        public virtual ServiceEntity GetEmptyService(string serviceNumber, string assignedFranchise)
        {
            // Both dates take the current time, and the service starts ToBePicked with zero
            // volumes and zero amounts. Its RecordUID is new on every call.
            return new ServiceEntity()
            {
                Number = serviceNumber,
                ServiceType = this.ServiceTypeForEmptyService,
                AssignedFranchiseID = assignedFranchise,
                AssignedMessengerID = LoggedUser.User.UserID,
                DueOn = DateTimeExtensions.GetCurrentDateTime(DateTime.Now),
                CreatedOn = DateTimeExtensions.GetCurrentDateTime(DateTime.Now),
                NumberOfVolumes = 0,
                DeliveredVolumes = 0,
                Weight = Decimal.Zero,
                OtherManagement = ServiceManagementTypeEnum.Normal,
                ConfirmOperation = ServiceConfirmationTypeEnum.NoConfirmado,
                ScoreCredit = 0,
                CommitionType = ServiceCommitionTypeEnum.NoCobrar,
                ReimbursementType = ServiceReimbursementTypeEnum.NoReembolso,
                CurrentState = ServiceStateTypeEnum.ToBePicked,
                ServiceCode = "",
                ServiceTypeCode = "",
                RecordUID = Guid.NewGuid(),
                ServiceAmount = 0,
                ServiceReimbursement = 0,
                ServiceAmmountPaid = 0,
                IsUnread = false,
                TimeLimit = new DateTime(1901, 1, 1, 0, 0, 0).ToString(ServiceEntity.TimeLimitFormat),
                LastChangeSource = LastChangeSourceEnum.Mobile,
                LastChangeSourceUser = LoggedUser.User.UserID,
                LastChangeSourceFranchise = LoggedUser.User.StoreID
            };
        }

        /// <summary>
        /// Añade al modelo la información de los bultos de la asignación, si existe
        /// </summary>
        protected void AddVolumeParameter(ServiceAssignment assignment, IAssignVolumesModel model)
        {
            var volumes = VolumesManagementBase.GetVolumesInfo(assignment);
            if (volumes != null)
            {
                model.Volumes = volumes;
            }
        }

        /// <summary>
        /// Añade o actualiza los servicios de las asignaciones y genera sus operaciones móviles
        /// </summary>
        protected virtual async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            // Count() runs the deferred query; an empty set returns an empty list without loading
            // the service list.
            if (assignments.Count() == 0)
            {
                return new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            }

            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            var servicesToUpdate = new List<ServiceEntity>();
            var servicesToInsert = new List<ServiceEntity>();
            var allServices = await AllServices.Instance;
            var order = 1;

            foreach (var assignment in assignments)
            {
                var nonDocumented = true;
                ServiceEntity service;

                if (allServices.Contains(assignment.ServiceNumber))
                {
                    service = await allServices.GetServiceAsync(assignment.ServiceNumber);
                    nonDocumented = service.IsNonDocumented();

                    // When this is false, the service is still counted and ordered and its
                    // operation is still built, but neither state nor franchise is changed, and
                    // nothing is written back below.
                    if (UpdateServicesOnAssignAdd)
                    {
                        // A service being added again leaves its refused or deleted state. Deleted
                        // goes back to ToBePicked, DeliveryRefused to ToBeDelivered, and
                        // PickingRefused to Picked. Each check reads UpToDateState again after the
                        // previous change.
                        if (service.UpToDateState == ServiceStateTypeEnum.Deleted)
                        {
                            await ServicesLocalChangesFactory.ChangeServiceStateAsync(service, ServiceStateTypeEnum.ToBePicked);
                        }

                        if (service.UpToDateState == ServiceStateTypeEnum.DeliveryRefused)
                        {
                            await ServicesLocalChangesFactory.ChangeServiceStateAsync(service, ServiceStateTypeEnum.ToBeDelivered);
                        }

                        if (service.UpToDateState == ServiceStateTypeEnum.PickingRefused)
                        {
                            await ServicesLocalChangesFactory.ChangeServiceStateAsync(service, ServiceStateTypeEnum.Picked);
                        }

                        // The franchise is only changed when the assignment belongs to the logged
                        // user's own store.
                        if (assignment.Franchise == LoggedUser.User.StoreID)
                        {
                            await ChangeServiceFranchiseAsync(service, assignment, LoggedUser.User.UserID);
                        }

                        // A service last changed by the server keeps that source; every other
                        // source becomes Mobile.
                        if (service.LastChangeSource != LastChangeSourceEnum.Server)
                        {
                            service.LastChangeSource = LastChangeSourceEnum.Mobile;
                        }

                        service.LastChangeSourceFranchise = LoggedUser.User.StoreID;
                        service.LastChangeSourceUser = LoggedUser.User.UserID;

                        // An empty value from GetServiceFinalStateOnAdd leaves the current
                        // FinalState as it is.
                        var finalState = GetServiceFinalStateOnAdd();
                        if (!finalState.IsNullOrEmpty())
                        {
                            service.FinalState = finalState;
                        }
                    }

                    servicesToUpdate.Add(service);
                }
                else
                {
                    // Services not in the local list are created from defaults, and their volumes
                    // come from the count the assignment holds.
                    service = GetEmptyService(assignment.ServiceNumber, assignment.Franchise);
                    service.NumberOfVolumes = assignment.AssignedVolumes;
                    servicesToInsert.Add(service);
                }

                // New and updated services get negative orders in reading order: the first is -1,
                // the second -2, and so on. This sets them apart from orders that are not
                // negative.
                service.Order = order * -1;
                order++;

                if (MustCreateMobileOperation)
                {
                    // The operation type depends on whether the service is non-documented.
                    // Services that were not found keep nonDocumented as true.
                    var operationType = GetOperationType(ServiceAssignmentOperationEnum.Add, nonDocumented);
                    var operation = await GetMobileOperationModelAsync(assignment, operationType, service);
                    operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, operation));
                }
            }

            if (UpdateServicesOnAssignAdd)
            {
                // Existing services are updated before the new ones are inserted. Both lists may
                // be empty.
                await allServices.UpdateListOfEntitiesFromAssignationAsync(servicesToUpdate);
                await allServices.AddListOfEntitiesFromAssignationAsync(servicesToInsert);
            }

            if (servicesToUpdate.Count > 0 || servicesToInsert.Count > 0)
            {
                // The whole local list is reordered, not only the added services, so that the
                // negative orders set above are placed among the rest.
                if (HasOrderableAssignments(assignments))
                {
                    await ServicesOrderManager.ReorderAsync(allServices.Services.Values);
                }
            }

            return operations;
        }

        /// <summary>
        /// Estado final que se asigna a los servicios existentes al añadirlos. Vacío para no modificarlo.
        /// </summary>
        protected virtual string GetServiceFinalStateOnAdd()
        {
            return "";
        }

        /// <summary>
        /// Lanza la geolocalización de los servicios de las operaciones que aún no la tengan, si el perfil lo permite
        /// </summary>
        protected async Task GeolocateServicesAsync(List<KeyValuePair<OperationTypeEnum, UploadOperation>> operations)
        {
            var profileParameters = await GetProfileParametersAsync();
            var geolocateParameter = await profileParameters.GetParameterAsync(ProfileParameterEnum.GeolocateServices);

            // A null parameter converts to false, so geolocation stays off unless the profile sets
            // it.
            if (Convert.ToBoolean(geolocateParameter?.Value))
            {
                var gpsLocationManager = Mvx.IoCProvider.Resolve<IGpsLocationManagement>();
                foreach (var item in operations)
                {
                    // The operation's Details value is used as the service number to look up.
                    var service = await (await AllServices.Instance).GetServiceAsync(item.Value.Details);
                    if (!service.HasGpsLocation)
                    {
                        // The geolocation is started without being awaited, so this method returns
                        // before the locations are resolved.
                        gpsLocationManager.ExecuteGeoLocationAsync(service);
                    }
                }
            }
        }

        /// <summary>
        /// Genera las operaciones de servicio rechazado de las asignaciones
        /// </summary>
        protected virtual async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> RefuseServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

            foreach (var assignment in assignments)
            {
                var assignmentType = AssignmentTypeFactory.GetAssignmetType(assignment.AssignmentType);
                // The refused operation is built on an empty placeholder service with franchise
                // "00000". The real franchise goes in the model's ServiceFranchise. The operation
                // type comes from the assignment's own type, while the notes and the screen name
                // use this type.
                var service = assignmentType.GetEmptyService(assignment.ServiceNumber, "00000");
                var model = new MobileOperationServiceRefusedModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = string.Format("Lectura rechazada realizada en {0}", AssignmentType.ToString()),
                    OperationScreen = AssignmentType.ToString()
                };

                var operationType = assignmentType.GetOperationType(ServiceAssignmentOperationEnum.Refuse, false);
                var operation = await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
                operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, operation));
            }

            return operations;
        }

        /// <summary>
        /// Elimina los servicios de las asignaciones y genera sus operaciones de borrado
        /// </summary>
        protected virtual async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> DeleteServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            var allServices = await AllServices.Instance;

            foreach (var assignment in assignments)
            {
                // GetServiceAsync may find no service; a null result takes the non-reopened path.
                var service = await allServices.GetServiceAsync(assignment.ServiceNumber);

                // A reopened service is identified by the Reopened service type together with a
                // FinalState exactly equal to ReopenedState.
                if (IsServiceReopened(service))
                {
                    // The FinalState becomes ReopenedState followed by "DEL". The service is then
                    // removed locally, and a null operation is returned so the caller drops it
                    // without uploading anything.
                    service.FinalState = string.Format("{0}DEL", ReopenedState);
                    await allServices.RemoveEntityAsync(service.RecordUID);
                    operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(OperationTypeEnum.ReopenedServiceDeleted, null));
                }
                else
                {
                    // The state is changed to Deleted before removal, so the local change is
                    // recorded while the service still exists in the list.
                    if (service != null)
                    {
                        await ServicesLocalChangesFactory.ChangeServiceStateAsync(service, ServiceStateTypeEnum.Deleted);
                        await allServices.RemoveEntityAsync(service.RecordUID);
                    }
                    else
                    {
                        service = GetEmptyService(assignment.ServiceNumber, assignment.Franchise);
                    }

                    var model = new MobileOperationNonDocumentedDeletedModel
                    {
                        ServiceType = MobileOperationsAuxiliaryMethods.GetServiceType(service.ServiceType)
                    };
                    ((MobileOperationBaseModel)model).Franchise = assignment.Franchise;
                    model.PickType = assignment.PickType.GetIntValue();
                    AddVolumeParameter(assignment, model);

                    // The operation type is resolved from the assignment's own type, which may
                    // differ from this one.
                    var operationType = AssignmentTypeFactory.GetAssignmetType(assignment.AssignmentType)
                        .GetOperationType(ServiceAssignmentOperationEnum.Delete, false);
                    var operation = await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
                    operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, operation));
                }
            }

            return operations;
        }

        /// <summary>
        /// Cambia la franquicia del servicio a la de la asignación
        /// </summary>
        protected virtual async Task ChangeServiceFranchiseAsync(ServiceEntity service, ServiceAssignment assignment, string userId)
        {
            await ServicesLocalChangesFactory.ChangeServiceFranchiseAsync(service.Number, assignment.Franchise,
                LoggedUser.User.UserID, await AllServices.Instance);
        }

        /// <summary>
        /// Indica si alguna de las asignaciones es de un tipo cuyos servicios deben reordenarse
        /// </summary>
        protected bool HasOrderableAssignments(IEnumerable<ServiceAssignment> assignments)
        {
            return assignments.Any(a => a.AssignmentType == ServiceAssignmentTypeEnum.Picking
                                        || a.AssignmentType == ServiceAssignmentTypeEnum.Delivery
                                        || a.AssignmentType == ServiceAssignmentTypeEnum.DeliveryOne
                                        || a.AssignmentType == ServiceAssignmentTypeEnum.DeliveryTwo
                                        || a.AssignmentType == ServiceAssignmentTypeEnum.MarkServices
                                        || a.AssignmentType == ServiceAssignmentTypeEnum.ReopenService);
        }

        /// <summary>
        /// Indica si el servicio es un servicio reabierto
        /// </summary>
        protected bool IsServiceReopened(ServiceEntity service)
        {
            // A missing service counts as not reopened.
            if (service == null)
            {
                return false;
            }

            return service.ServiceType == ServiceTypeEnum.Reopened && service.FinalState == ReopenedState;
        }

        /// <summary>
        /// Obtiene la operación móvil a enviar para la asignación
        /// </summary>
        protected virtual Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // This returns a null task rather than a completed one. Types that create mobile
            // operations on add must override it.
            return null;
        }

        public virtual Task<IList<KeyValuePair<string, string>>> GetUsualExpressionsAsync()
        {
            return Task.FromResult<IList<KeyValuePair<string, string>>>(new List<KeyValuePair<string, string>>());
        }

        /// <summary>
        /// Carga los datos del tipo de asignación
        /// </summary>
        public virtual async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = false)
        {
            if (loadAssignmentList)
            {
                await ServiceAssignmentList.Instance.InitializeAsync();
            }

            // The user's point corner is loaded before the list, so when both are enabled the
            // list's automatic single selection can replace it.
            if (ShowUserPointCorner)
            {
                await LoadUserPointCornerAsync();
            }

            if (ShowPointCornerList)
            {
                await LoadPointCornerListAsync();
            }
        }

        private async Task LoadPointCornerListAsync()
        {
            var pointCorners = await ((IResourceAccess<PointCorner>)LocalStore.PointCorners).SelectAsync();
            PointCorners = new ObservableCollection<PointCorner>(pointCorners);
            // When there is exactly one point corner it is selected automatically, so the user
            // does not have to choose it.
            if (PointCorners.Count == 1)
            {
                SelectedPointCorner = PointCorners.FirstOrDefault();
            }
        }

        private async Task LoadUserPointCornerAsync()
        {
            var credentials = await CredentialsListFactory.GetCredentialsAsync(LoggedUser.User.Username);
            // The user's point corner comes from the stored credentials of the logged user, by
            // code and type.
            SelectedPointCorner = await PointCornersList.GetPointCornerAsync(credentials.PointCornerCode, credentials.PointCornerType);
        }

        /// <summary>
        /// Devuelve el código y el tipo del punto de esquina seleccionado
        /// </summary>
        protected (string, string) GetPointCornerInfo()
        {
            // Without either point corner option, both values are null, even if a point corner was
            // selected earlier.
            if (ShowPointCornerList || ShowUserPointCorner)
            {
                // With no point corner selected, both values are null.
                return (SelectedPointCorner?.Code, SelectedPointCorner?.Type);
            }

            return (null, null);
        }

        protected async Task<IEnumerable<ServiceAssignment>> LoadExistingAssignmentsAsync(bool excludeCurrentType = true)
        {
            // Unlike GetParsedRelatedAssignmentTypes, this method excludes the current type by
            // default.
            return await LocalStore.ServiceAssignments.SelectAsync(GetParsedRelatedAssignmentTypes(excludeCurrentType));
        }

        protected ServiceAssignmentTypeEnum GetParsedRelatedAssignmentTypes(bool excludeCurrentType = false)
        {
            // The related types are combined as flags, starting from None.
            var types = ServiceAssignmentTypeEnum.None;
            foreach (var relatedType in RelatedAssignmentTypes)
            {
                types = types.Add(relatedType);
            }

            if (excludeCurrentType)
            {
                // The current type is taken out when requested, so LoadExistingAssignmentsAsync
                // returns only the other related types by default.
                types = types.Remove(AssignmentType);
            }

            // None is removed so that the result holds only real types.
            types = types.Remove(ServiceAssignmentTypeEnum.None);
            return types;
        }

        public virtual Task SetLocalStorePersistenceAsync(bool persistInLocalStore)
        {
            return Task.FromResult(true);
        }

        public virtual Task FinishAssignmentsAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Descarta la lista de Asignaciones Actual
        /// </summary>
        /// <returns></returns>
        public virtual Task CancelAssignmentsAsync()
        {
            // Cancelling empties the whole shared assignment list.
            return ServiceAssignmentList.Instance.ClearAsync();
        }

        public virtual Task<bool> HasChangesAsync(Dictionary<string, ServiceAssignment> assignments)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Elimina una asignación
        /// </summary>
        public virtual async Task DeleteAssignmentAsync(string assignmentNumber)
        {
            // The assignment is cloned before the entry is deleted from the list, because the
            // related deletions and the refused operation below still need its data.
            var assignment = ServiceAssignmentList.Instance.Assignments[assignmentNumber].Clone();
            await ServiceAssignmentList.Instance.DeleteServiceAsync(assignmentNumber, ServicePickTypeEnum.Deleted);

            if (DeleteOnRelatedAssignmentTypes)
            {
                foreach (var relatedType in RelatedAssignmentTypes)
                {
                    // The same assignment is deleted from the local store under every related
                    // type, the current type included.
                    await LocalStore.ServiceAssignments.DeleteAsync(assignment, relatedType);
                }
            }

            if (CreateImmeadiateMoOnServiceRefused)
            {
                await CreateRefusedMoAsync(assignment);
            }
        }

        /// <summary>
        /// Elimina todas las asignaciones
        /// </summary>
        public virtual async Task DeleteAllAssignmentsAsync()
        {
            // The related-type deletions and the refused operations read the current list, so they
            // must run before ClearAsync empties it.
            if (DeleteOnRelatedAssignmentTypes)
            {
                foreach (var relatedType in RelatedAssignmentTypes)
                {
                    await LocalStore.ServiceAssignments.DeleteAsync(ServiceAssignmentList.Instance.Assignments.Values, relatedType);
                }
            }

            if (CreateImmeadiateMoOnServiceRefused)
            {
                foreach (var item in ServiceAssignmentList.Instance.Assignments)
                {
                    await CreateRefusedMoAsync(item.Value);
                }
            }

            await ServiceAssignmentList.Instance.ClearAsync();
        }

        private async Task CreateRefusedMoAsync(ServiceAssignment assignment)
        {
            // As in RefuseServicesAsync, the placeholder service uses franchise "00000", and the
            // real franchise is passed separately.
            var service = GetEmptyService(assignment.ServiceNumber, "00000");
            var volumes = VolumesManagementBase.GetVolumesInfo(assignment);
            await MobileOperationsFactory.ProcessRefusedServiceOperationAsync(service.Number, service.ServiceType,
                assignment.PickType, assignment.Franchise, volumes, AssignmentType.ToString());
        }

        public virtual Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult<string>("");
        }

        public virtual string GetFranchiseDescription(string franchiseId)
        {
            return "";
        }

        public virtual string GetFranchisePickDescription(bool anyFranchisePicked, string franchiseId = "")
        {
            return "";
        }

        /// <summary>
        /// Devuelve true si el tipo de asignación permite guardar los datos de forma persistente en el almacen local.
        /// Devuelve false por defecto.
        /// </summary>
        /// <returns></returns>
        public virtual Task<bool> GetPersistsAssignmentsInLocalStoreAsync()
        {
            return Task.FromResult<bool>(false);
        }

        /// <summary>
        /// Devuelve el titulo añadiendole el resumen de los volúmenes asignados en el o los Objetos "Assignment"
        /// </summary>
        /// <param name="assignments"></param>
        /// <returns></returns>
        protected string AppendVolumesDescription(string title, Dictionary<string, ServiceAssignment> assignments)
        {
            // With several assignments the description is a count, otherwise it is the single
            // service number. For example, three assignments with 2, 1 and 4 volumes and the title
            // "Carga" give "Carga|3 envíos, 7 bultos". An empty dictionary makes First() throw.
            var shippingDescription = assignments.Values.Count > 1
                ? string.Format("{0} envíos", assignments.Values.Count)
                : assignments.Values.First().ServiceNumber;
            return title = title + "|" + string.Format("{0}, {1} bultos", shippingDescription,
                       assignments.Values.Sum(s => s.AssignedVolumes));
        }

        /// <summary>
        /// Valida la información de las observaciones.
        /// </summary>
        public virtual bool ValidateNotes(string notes)
        {
            return true;
        }

        /// <summary>
        /// Valida la matrícula
        /// </summary>
        /// <param name="licensePlate">matrícula a validar</param>
        /// <returns></returns>
        public virtual bool ValidateLicensePlate(string licensePlate)
        {
            return true;
        }

        /// <summary>
        /// Valida el código de barras obtenido
        /// </summary>
        /// <param name="barcode">Código de barras</param>
        public virtual Task<bool> ValidateBarcodeAsync(string barcode)
        {
            // The barcode is validated against this assignment type.
            return Task.FromResult(ServiceBarcodeLogic.Instance.Validate(barcode, AssignmentType));
        }

        /// <summary>
        /// Obtiene el servicio de configuración
        /// </summary>
        /// <returns></returns>
        protected Task<IConfigurationService> GetConfigServiceAsync()
        {
            return ConfigurationServiceLoader.GetConfigurationServiceAsync();
        }
        
        public IEnumerable<ServiceTypeEnum> GetAssociatedServiceTypes()
        {
            // An assignment type with no such attribute makes attributes[0] throw.
            var attributes = this.AssignmentType.GetServiceTypeAttributes();
            var serviceTypes = EnumExtensions.GetEnumValues<ServiceTypeEnum>(typeof(ServiceTypeEnum));
            // Only the first service-type attribute of the assignment type is read. Each enum
            // value is then tested against the combined flags it holds.
            var separatedByCommas = attributes[0].ServiceType;

            var associatedServicesTypes = new List<ServiceTypeEnum>();
            foreach (var serviceType in serviceTypes)
            {
                if (separatedByCommas.Has(serviceType))
                    associatedServicesTypes.Add(serviceType);
            }

            return associatedServicesTypes;
        }

        #endregion

        #region PointCorners Functionality
        
        /// <summary>
        /// Colección de puntos de esquina cargados por las asignaciones
        /// </summary>
        public ObservableCollection<PointCorner> PointCorners {
            get { return _pointCorners; }
            set
            {
                if (_pointCorners != value)
                {
                    _pointCorners = value;
                    // The selection and its error message are also notified, because a new
                    // collection may no longer contain the old selection.
                    RaisePropertyChanged(() => PointCorners);
                    RaisePropertyChanged(() => SelectedPointCorner);
                    RaisePropertyChanged(() => SelectedPointCornerErrorMessage);
                }
            }
        }
        /// <summary>
        /// Punto de esquina seleccionado para las asisgnaciones
        /// </summary>
        public PointCorner SelectedPointCorner { 
            get { return _selectedPointCorner; }
            set
            {
                if (_selectedPointCorner != value)
                {
                    _selectedPointCorner = value;
                    RaisePropertyChanged(() => SelectedPointCorner);
                    // PointCornerName depends on the selection, so it is notified together with
                    // it.
                    RaisePropertyChanged(() => PointCornerName);
                    RaisePropertyChanged(() => SelectedPointCornerErrorMessage);
                }
            } 
        }

        /// <summary>
        /// Indica si está habilitado o no la utilización del punto de esquina del usuario
        /// </summary>
        public virtual bool ShowUserPointCorner => false;

        /// <summary>
        /// Indica si está habilitado o no la lista de puntos de esquina
        /// </summary>
        public virtual bool ShowPointCornerList => false;

        /// <summary>
        /// Propiedad para saber el nombre del punto de esquina del usuario actual
        /// </summary>
        public string PointCornerName { 
            get
            {
                // The name is exposed only when the user's own point corner is enabled.
                if (!ShowUserPointCorner) { return null; }
                return SelectedPointCorner?.Name;
            }
        }

        /// <summary>
        /// Mensaje de error del campo del punto de esquina
        /// </summary>
        public string SelectedPointCornerErrorMessage { 
            get
            {
                // The field counts as empty when nothing is selected, or when the selected name
                // equals the hint. By default the hint is empty, so a point corner with an empty
                // name also counts as unselected.
                if (SelectedPointCorner == null || SelectedPointCorner.Name == PointCornerHint)
                {
                    return TextSource.GetText("Message_Error_Obligatory");
                }
                return null; 
            }
        }

        /// <summary>
        /// Valor para indicar que no se ha seleccionado ningún valor en el campo del punto de esquina
        /// </summary>
        public virtual string PointCornerHint { get { return ""; } }

        /// <summary>
        /// Respuesta a la pregunta sobre la franquicia
        /// </summary>
        public string FranchiseQuestionResponse { get; set; }

        #endregion

        #region Route Functionality

        /// <summary>
        /// Colección de rutas cargadas por las asignaciones
        /// </summary>
        public ObservableCollection<Schedule> Routes
        {
            get { return this._routes; }
            set
            {
                if (this._routes != value)
                {
                    this._routes = value;
                    this.RaisePropertyChanged(() => this.Routes);
                    this.RaisePropertyChanged(() => this.SelectedRoute);
                    this.RaisePropertyChanged(() => this.SelectedRouteErrorMessage);
                }
            }
        }

        /// <summary>
        /// Ruta seleccionada para las asisgnaciones
        /// </summary>
        public Schedule SelectedRoute
        {
            get { return this._selectedRoute; }
            set
            {
                if (this._selectedRoute != value)
                {
                    this._selectedRoute = value;
                    this.RaisePropertyChanged(() => this.SelectedRoute);
                    this.RaisePropertyChanged(() => this.SelectedRouteErrorMessage);
                }
            }
        }

        /// <summary>
        /// Mensaje de error del campo de la ruta
        /// </summary>
        public string SelectedRouteErrorMessage
        {
            get
            {
                // A selected route whose code equals RouteHintvalue counts as unselected.
                if (this.SelectedRoute == null || this.SelectedRoute.RouteCode == this.RouteHintvalue)
                {
                    return this.TextSource.GetText("Message_Error_Obligatory");
                }
                return null;
            }
        }

        /// <summary>
        /// Valor para indicar que no se ha seleccionado ningún valor en el campo de la ruta
        /// </summary>
        public string RouteHintvalue { get; set; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The services are resolved from the container on first use and cached for the lifetime of
        /// the instance.
        /// </summary>
        protected Store LocalStore
        {
            get
            {
                if (_localStore == null)
                    _localStore = Mvx.IoCProvider.Resolve<Store>();

                return _localStore;
            }
        }

        protected ILoggedUser LoggedUser
        {
            get
            {
                if (_loggedUser == null)
                    _loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>();
                return _loggedUser;
            }
        }

        protected IPointCornersList PointCornersList
        {
            get
            {
                if (_pointCornersList == null)
                    _pointCornersList = Mvx.IoCProvider.Resolve<IPointCornersList>();
                return _pointCornersList;
            }
        }

        protected IPointCornerStatesList PointCornerStatesList
        {
            get
            {
                if (_pointCornerStatesList == null)
                    _pointCornerStatesList = Mvx.IoCProvider.Resolve<IPointCornerStatesList>();
                return _pointCornerStatesList;
            }
        }

        protected IConfigurationServiceLoader ConfigurationServiceLoader
        {
            get
            {
                if (_configurationServiceLoader == null)
                    _configurationServiceLoader = Mvx.IoCProvider.Resolve<IConfigurationServiceLoader>();
                return _configurationServiceLoader;
            }
        }

        protected IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory
        {
            get
            {
                if (_profileParametersFactory == null)
                    _profileParametersFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IProfileParametersList>>();
                return _profileParametersFactory;
            }
        }

        protected IAsyncLoadableFactory<IUsualExpressionsManager> UsualExpressionsFactory
        {
            get
            {
                if (_usualExpressionsFactory == null)
                    _usualExpressionsFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IUsualExpressionsManager>>();
                return _usualExpressionsFactory;
            }
        }

        protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory
        {
            get
            {
                if (_credentialsListFactory == null)
                    _credentialsListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<ICredentialsList>>();
                return _credentialsListFactory;
            }
        }

        protected IAsyncLoadableFactory<IAllServiceLocalChanges> ServicesLocalChangesFactory
        {
            get
            {
                if (_servicesLocalChangesFactory == null)
                    _servicesLocalChangesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllServiceLocalChanges>>();
                return _servicesLocalChangesFactory;
            }
        }

        protected IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory
        {
            get
            {
                if (this._allOperationTypesFactory == null)
                    this._allOperationTypesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllOperationTypes>>();
                return this._allOperationTypesFactory;
            }
        }

        #endregion

        #region Private Properties

        private PointCorner _selectedPointCorner;
        private Store _localStore;
        private ILoggedUser _loggedUser;
        private IPointCornersList _pointCornersList;
        private IPointCornerStatesList _pointCornerStatesList;
        private IConfigurationServiceLoader _configurationServiceLoader;
        private IAsyncLoadableFactory<IProfileParametersList> _profileParametersFactory;
        private IAsyncLoadableFactory<IUsualExpressionsManager> _usualExpressionsFactory;
        private IAsyncLoadableFactory<ICredentialsList> _credentialsListFactory;
        private IAsyncLoadableFactory<IAllServiceLocalChanges> _servicesLocalChangesFactory;
        private ObservableCollection<PointCorner> _pointCorners = new ObservableCollection<PointCorner>();

        private Schedule _selectedRoute;
        private IAsyncLoadableFactory<IAllOperationTypes> _allOperationTypesFactory;
        private ObservableCollection<Schedule> _routes = new ObservableCollection<Schedule>();

        #endregion
        
        /// <summary>
        /// Algunos tipos de operaciones comparten la misma propiedad del matricula
        /// </summary>
        public string LicensePlate { get; set; } = "";

        /// <summary>
        /// Código de ruta, de la misma manera que hacemos con la matricula
        /// </summary>
        public string RouteCode { get; set; } = "";
    }
}
