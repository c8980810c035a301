/*
 * Handles self-assigned deliveries, including services that are not documented. GetOperationType
 * maps each assignment action to an operation type, and GetMobileOperationModelAsync builds the
 * payload that matches that type. AddServicesAsync lets the base add the services and then
 * geolocates only the documented self-assigned ones. The payload builder covers exactly the three
 * types the mapping can produce.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal class AssignmentTypeAutoAssignDelivery : AssignmentTypeBaseDelivery
    {
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override bool CreateImmeadiateMoOnServiceRefused => true;
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.AutoAssignDelivery;
        public override bool HandlesNonDocumentedServices => true;

        public override bool ShowAcceptIconOnSubmit => true;
        /// <summary>
        /// None, Update and any value not listed become the self-assigned add, split by the
        /// documentation flag. Only Refused becomes NonDocumentedDeletion, even for a documented
        /// service.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            switch (assignmentOperation)
            {
                case ServiceAssignmentOperationEnum.None:
                case ServiceAssignmentOperationEnum.Update:
                    return nonDocumented ? OperationTypeEnum.AddNonDocumentedDeliverySelfAssigned : OperationTypeEnum.AddDeliverySelfAssigned;

                case ServiceAssignmentOperationEnum.Refused:
                    return OperationTypeEnum.NonDocumentedDeletion;
            }

            return nonDocumented ? OperationTypeEnum.AddNonDocumentedDeliverySelfAssigned : OperationTypeEnum.AddDeliverySelfAssigned;
        }

        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Both add payloads take their notes from the franchise question answer, with null or
            // empty turned into an empty string. The deletion payload keeps the assignment's own
            // notes instead.
            if (operationType == OperationTypeEnum.AddNonDocumentedDeliverySelfAssigned)
            {
                var model = new MobileOperationNonDocumentedDeliveryModel
                {
                    ServiceType = "E",
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = string.IsNullOrEmpty(FranchiseQuestionResponse) ? "" : FranchiseQuestionResponse
                };
                // Volume data is attached to each model before the factory wraps it with a new
                // Guid.
                AddVolumeParameter(assignment, model);
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
            }
            if (operationType == OperationTypeEnum.AddDeliverySelfAssigned)
            {
                var model = new MobileOperationDeliverySelfAssignedModel
                {
                    ServiceType = "E",
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = string.IsNullOrEmpty(FranchiseQuestionResponse) ? "" : FranchiseQuestionResponse
                };

                AddVolumeParameter(assignment, model);
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
            }
            if (operationType == OperationTypeEnum.NonDocumentedDeletion)
            {
                var model = new MobileOperationNonDocumentedDeletedModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    Notes = assignment.Notes,
                    ServiceType = "E"
                };

                AddVolumeParameter(assignment, model);
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
            }
            // Any other operation type gets no payload.
            return null;
        }

        protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            // A null result from the base is passed through without geolocation.
            var operations = await base.AddServicesAsync(assignments);
            if (operations != null)
            {
                // Only documented self-assigned adds are geolocated; non-documented adds and
                // deletions are skipped.
                await GeolocateServicesAsync(operations.Where(a => a.Key == OperationTypeEnum.AddDeliverySelfAssigned).ToList());
            }

            return operations;
        }

        /// <summary>
        /// The same fixed state code is returned on every add, whatever the service.
        /// </summary>
        protected override string GetServiceFinalStateOnAdd()
        {
            return "16";
        }
    }
}
