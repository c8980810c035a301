/*
 * Handles self-assigned pickings. GetOperationType maps the assignment operation and the
 * documented flag to one of three operation types, and GetMobileOperationModelAsync builds the
 * matching upload model with service type "R", franchise, notes, pick type and volume parameters
 * under a new Guid. ValidateServiceTypeAsync rejects known services that are neither pickups nor
 * deliveries with pickup, and lets unknown ones through. After the base class adds services, only
 * the PickingSelfAssigned operations are geolocated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Logging;
using System;
using System.Linq;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    /// <summary>
    /// Unlike the marked-picking type, this keeps no per-batch state, because every model is built
    /// from the assignment alone.
    /// </summary>
    internal class AssignmentTypePicking : AssignmentTypeBasePicking
    {
        /// <inheritdoc />
        public override bool MustAskConfirmationOnExitIfEmpty => false;

        /// <inheritdoc />
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        /// <inheritdoc />
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.AutoAssignPicking;

        /// <inheritdoc />
        public override bool HandlesNonDocumentedServices => true;

        /// <inheritdoc />
        public override bool ShowAcceptIconOnSubmit => true;

        /// <inheritdoc />
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // DeletedRecord gives NonDocumentedPickingDeleted whatever the flag says. Any other
            // operation gives PickingSelfAssigned when nonDocumented is false and
            // NonDocumentedPicking when it is true.
            switch (assignmentOperation)
            {
                case ServiceAssignmentOperationEnum.DeletedRecord:
                    return OperationTypeEnum.NonDocumentedPickingDeleted;

                default:
                    if (!nonDocumented)
                    {
                        return OperationTypeEnum.PickingSelfAssigned;
                    }
                    else
                    {
                        return OperationTypeEnum.NonDocumentedPicking;
                    }
            }
        }

        /// <inheritdoc />
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Default shares the non-documented branch, so an unexpected operation type still
            // yields a non-documented picking model. The three models are filled the same way and
            // differ only in their model class.
            switch (operationType)
            {
                case OperationTypeEnum.NonDocumentedPicking:
                default:
                    {
                        MobileOperationNonDocumentedPickingModel model = new MobileOperationNonDocumentedPickingModel
                        {
                            ServiceType = "R",
                            // Es posible que sea null
                            ServiceFranchise = assignment.Franchise,
                            AssignmentObservations = assignment.Notes,
                            PickType = assignment.PickType.GetIntValue()
                        };
                        // se añaden los parámetros de volumen si existen
                        AddVolumeParameter(assignment, model);
                        // A new Guid per call, so these upload ids are not tied to any photos.
                        return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
                    }

                case OperationTypeEnum.PickingSelfAssigned:
                    {
                        MobileOperationPickingSelfAssignedModel model = new MobileOperationPickingSelfAssignedModel
                        {
                            ServiceType = "R",
                            // Es posible que sea null
                            ServiceFranchise = assignment.Franchise,
                            AssignmentObservations = assignment.Notes,
                            PickType = assignment.PickType.GetIntValue()
                        };
                        // se añaden los parámetros de volumen si existen
                        AddVolumeParameter(assignment, model);
                        return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
                    }

                case OperationTypeEnum.NonDocumentedPickingDeleted:
                    {
                        MobileOperationNonDocumentedDeletedModel model = new MobileOperationNonDocumentedDeletedModel
                        {
                            ServiceType = "R",
                            // Es posible que sea null
                            ServiceFranchise = assignment.Franchise,
                            AssignmentObservations = assignment.Notes,
                            PickType = assignment.PickType.GetIntValue()
                        };
                        // se añaden los parámetros de volumen si existen
                        AddVolumeParameter(assignment, model);
                        return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
                    }
            }
        }
        /// <inheritdoc />
        public override async Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            // A service absent from AllServices returns true without checking its type.
            var allServices = await AllServices.Instance;
            if (allServices.Contains(serviceNumber))
            {
                var service = (await allServices.GetServiceAsync(serviceNumber));
                // Only Recogida and Entrega_con_Recogida pass, so a plain delivery returns false.
                return (service.ServiceType == ServiceTypeEnum.Recogida || service.ServiceType == ServiceTypeEnum.Entrega_con_Recogida);
            }
            else
            {
                // Si no existe no rechazamos el servicio ya que puede aceptarse
                return true;
            }
        }

        /// <inheritdoc />
        public override async Task<string> GetImageIdAsync(string serviceNumber)
        {
            // Uses the same image ids as marked pickings: known services get the picking id and
            // unknown ones the unknown variant.
            var allServices = await AllServices.Instance;
            if (allServices.Contains(serviceNumber))
            {
                return IMAGEID_ASSIGNMENT_PICKING;
            }
            else
            {
                return IMAGEID_ASSIGNMENT_PICKING_UNKNOWN;
            }
        }

        /// <inheritdoc />
        protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            var operations = await base.AddServicesAsync(assignments);

            // When the base returns null, geolocation is skipped and null is returned as is.
            if (operations != null)
            {
                // Only PickingSelfAssigned entries are geolocated, while non-documented and
                // deleted pickings are left out.
                await GeolocateServicesAsync(operations.Where(a => a.Key == OperationTypeEnum.PickingSelfAssigned).ToList());
            }

            return operations;
        }
    }
}
