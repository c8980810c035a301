/*
 * Sets up the pick-and-assign delivery mode for distribution on the shared delivery base: the
 * overridden properties switch base behaviours on or off, GetOperationType picks an operation type
 * for each assignment action, and GetMobileOperationModelAsync turns an assignment into an upload
 * operation of that type. Adding services runs the base AddServicesAsync and then geolocates the
 * pickup operations it returns. Added services are also given a fixed final state code.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    public class AssignmentTypePickAndAssignDeliveries : AssignmentTypeBaseDelivery
    {
        /// <summary>
        /// Returns false, so leaving this mode with no assignments asks for no confirmation.
        /// </summary>
        public override bool MustAskConfirmationOnExitIfEmpty
        {
            get
            {
                return false;
            }
        }

        public override bool CreateImmeadiateMoOnServiceRefused
        {
            get
            {
                return true;
            }
        }

        public override ServiceAssignmentTypeEnum AssignmentType
        {
            get
            {
                return ServiceAssignmentTypeEnum.PickAndAssignDeliveryForDistribution;
            }
        }

        public override bool HandlesNonDocumentedServices
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both flags return true; what they enable happens in the base and screen logic, not here.
        /// </summary>
        public override bool ShowAcceptIconOnSubmit
        {
            get
            {
                return true;
            }
        }

        public override bool CanDeleteAllAssignments
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Chooses the operation type from the action alone, except for Modify and other actions,
        /// where nonDocumented decides.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            switch ((assignmentOperation))
            {
                // Add always gives NONDOCUMENTEDPICKUP, whatever nonDocumented says.
                case ServiceAssignmentOperationEnum.Add:
                    return OperationTypeEnum.NONDOCUMENTEDPICKUP;

                // Modify and any action not listed share this branch: with nonDocumented true the
                // type is POSTNONDOCUMENTED, with false it is POSTACQUISITIONINCDELIVERY.
                case ServiceAssignmentOperationEnum.Modify:
                default:
                    return nonDocumented ? OperationTypeEnum.POSTNONDOCUMENTED : OperationTypeEnum.POSTACQUISITIONINCDELIVERY;
            }
        }

        /// <summary>
        /// Each supported type gets its own model and a new Guid; any other type returns null.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Movemos la asignación desde la asignación a la operación móvil
            if (operationType == OperationTypeEnum.POSTNONDOCUMENTED)
            {
                // The non-documented model takes the franchise in Franchise, while the two other
                // models put it in ServiceFranchise.
                MobileOperationPlatformPickingDistributionNoDocumentedModel mobileOperation = new MobileOperationPlatformPickingDistributionNoDocumentedModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes
                };
                // Each built operation gets a fresh Guid, so several operations for one service
                // never share an id.
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileOperation, Guid.NewGuid());
            }
            // These checks follow the types GetOperationType returns, so each of its results has a
            // model branch.
            if (operationType == OperationTypeEnum.POSTACQUISITIONINCDELIVERY)
            {
                MobileOperationPlatformPickingDistributionModel mobileOperation = new MobileOperationPlatformPickingDistributionModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = assignment.Notes
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileOperation, Guid.NewGuid());
            }
            // An added service produces a non-documented pickup operation for a delivery service.
            if (operationType == OperationTypeEnum.NONDOCUMENTEDPICKUP)
            {
                // Only this model sets a fixed ServiceType; the other fields are copied from the
                // assignment as in the other branches.
                MobileOperationNonDocumentedDeletedModel mobileOperation = new MobileOperationNonDocumentedDeletedModel
                {
                    ServiceType = "E",
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = assignment.Notes
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileOperation, Guid.NewGuid());
            }

            // Any type GetOperationType here never returns, such as a PICKUP passed in by a
            // caller, yields null, so callers must allow for a missing operation.
            return null;
        }

        /// <summary>
        /// Añadimos los servicios a la asignación y geolocalizamos las operaciones de recogida resultantes
        /// </summary>
        protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            // Only PICKUP operations from the base are geolocated; a null result is returned
            // without geolocating.
            var operations = await base.AddServicesAsync(assignments);
            if (operations != null)
            {
                // algunas de las omes de recogida hay que geolocalizarlas
                await GeolocateServicesAsync((operations.Where(a => a.Key == OperationTypeEnum.PICKUP)).ToList());
            }
            // The list is returned whole, pickups and other types alike, after the pickups were
            // geolocated in place.
            return operations;
        }

        protected override string GetServiceFinalStateOnAdd()
        {
            // Added services end in this state code, which is marked pending distribution.
            return "16"; // PendienteDeDistribuir
        }

        /// <summary>
        /// Every service number maps to the same image id; serviceNumber is not read.
        /// </summary>
        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_PICKANDASSIGNDELIVERIES);
        }
    }
}
