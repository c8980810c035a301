/*
 * Handles vehicle-unload assignments. LoadAsync fetches the unload routes before the base load.
 * GetOperationType picks one of three operation types from the assignment operation and the
 * LicensePlateManualInput flag. GetMobileOperationModelAsync then turns that type into an upload
 * operation for the given service.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Transit
{
    public class AssignmentTypeUnloadVehicle : AssignmentTypeBaseVehicle
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Assignment;
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.UnloadVehicle;
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = false)
        {
            // The unload routes are fetched first, so they are already loaded when the base
            // LoadAsync runs.
            await GetRoutesAsync(RouteTypeEnum.RouteUnload);
            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        /// <summary>
        /// Any non-default assignment operation takes precedence over the plate flag. Only with the
        /// default value does LicensePlateManualInput choose between the manual and the read plate
        /// types. Example: the default operation with LicensePlateManualInput false gives
        /// Matricula_de_cami_n___DESCARGA.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            if (assignmentOperation != default(ServiceAssignmentOperationEnum))
            {
                return OperationTypeEnum.Lectura_rechazada;
            }
            else if (!LicensePlateManualInput)
            {
                return OperationTypeEnum.Matricula_de_cami_n___DESCARGA;
            }
            else
            {
                return OperationTypeEnum.Matricula_de_cami_n_Manual___DESCARGA;
            }
        }

        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Both plate branches build the same load-or-unload model with the current RouteCode
            // and the assignment's notes; they differ only in the operation type passed on.
            if (operationType == OperationTypeEnum.Matricula_de_cami_n_Manual___DESCARGA)
            {
                var parameters = new MobileOperationLoadOrUnloadVehicleModel
                {
                    Franchise = assignment.Franchise,
                    RouteCode = RouteCode,
                    PickType = (int)assignment.PickType,
                    Notes = assignment.Notes
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, Guid.NewGuid());
            }
            else if (operationType == OperationTypeEnum.Lectura_rechazada)
            {
                // The refused-reading model ignores the assignment's notes and sends fixed notes
                // and a fixed screen name; its franchise goes in ServiceFranchise rather than
                // Franchise.
                var parameters = new MobileOperationServiceRefusedModel
                {
                    ServiceFranchise = assignment.Franchise,
                    PickType = (int)assignment.PickType,
                    Notes = "Lectura rechazada realizada en UnloadVehicle",
                    OperationScreen = "UnloadVehicle"
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, Guid.NewGuid());
            }
            else if (operationType == OperationTypeEnum.Matricula_de_cami_n___DESCARGA)
            {
                var parameters = new MobileOperationLoadOrUnloadVehicleModel
                {
                    Franchise = assignment.Franchise,
                    RouteCode = RouteCode,
                    PickType = (int)assignment.PickType,
                    Notes = assignment.Notes
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, parameters, Guid.NewGuid());
            }
            // Any other operation type gives null. Each operation built above gets its own new
            // Guid.
            return null;
        }
        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            // The same image id is returned whatever the service number.
            return Task.FromResult(IMAGEID_ASSIGNMENT_UNLOADVEHICLE);
        }
    }
}
