/*
 * Reopens deliveries from scanned service numbers. ValidateServiceTypeAsync decides which numbers
 * may be scanned. ProcessAssignmentsAsync converts known services, or creates empty ones, as
 * deliveries in the reopened state, writes them to the shared AllServices instance, and only then
 * queues one ReopenDelivery upload operation per processed assignment. GetImageIdAsync picks its
 * icon by whether the number is known locally.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Operation;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal class AssignmentTypeReopenDelivery : AssignmentTypeBase
    {
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ReopenDeliveries;

        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Delivery;
        public override bool MustAskConfirmationOnExitIfEmpty => false;

        public override bool ShowAcceptIconOnSubmit => true;

        public override string BarcodeLabel
        {
            get
            {
                return TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Delivery");
            }
        }

        public override bool CreateImmeadiateMoOnServiceRefused => true;

        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.ReopenDelivery;
        }

        protected async override Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Only ReopenDelivery yields an operation, which carries the assignment's pick type,
            // franchise and notes; any other type returns null.
            if (operationType == OperationTypeEnum.ReopenDelivery)
            {
                var model = new MobileOperationReopenDeliveryModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes,
                };

                return await MobileOperations.MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
            }
            return null;
        }

        public async override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            var services = await AllServices.Instance;
            // Unknown numbers are accepted, and so are pickups. A delivery is accepted only if it
            // is not already in ReopenedState, so scanning a service that was already reopened
            // returns false. Any other known type also returns false.
            if (services.Contains(serviceNumber))
            {
                var service = await services.GetServiceAsync(serviceNumber);
                if (service.ServiceType == ServiceTypeEnum.Pickup)
                {
                    return true;
                }
                else if (service.ServiceType == ServiceTypeEnum.Delivery && service.FinalState != ReopenedState)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return true;
            }


        }

        public async override Task ProcessAssignmentsAsync(Dictionary<string, ServiceAssignment> assignments, Entities.Common.PhotosList photos = null, AssignmentOperation selectedAssignmentOperation = null, Dictionary<string, AnomalyItemOutput> detailItemsValues = null)
        {
            var operationsToSend = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();
            var servicesToUpdate = new List<ServiceEntity>();
            var servicesToInsert = new List<ServiceEntity>();
            var allServices = await AllServices.Instance;
            foreach (var item in assignments)
            {
                // CreateImmeadiateMoOnServiceRefused is true here, so NotDelivered assignments are
                // always skipped and produce no operation.
                if (item.Value.AssingmentOperation != ServiceAssignmentOperationEnum.NotDelivered || !CreateImmeadiateMoOnServiceRefused)
                {
                    var nonDocumented = false;
                    var service = await allServices.GetServiceAsync(item.Value.ServiceNumber);

					if (item.Value.AssingmentOperation == ServiceAssignmentOperationEnum.Delivered)
					{
						// A known service is turned into a delivery in the reopened state, set to
						// StandBy through the local-changes factory, and queued for update.
						if (service != null)
						{
							service.ServiceType = ServiceTypeEnum.Delivery;
							service.FinalState = ReopenedState;
							await this.ServicesLocalChangesFactory.ChangeServiceStateAsync(service, ServiceStateTypeEnum.StandBy);
							servicesToUpdate.Add(service);
						}
						else//else is non documented becasue it does not exists locally
						{
							// An unknown service is created empty, with the logged-in user's store
							// as its franchise, and queued for insertion.
							nonDocumented = true;
							service = GetEmptyService(item.Value.ServiceNumber, LoggedUser.User.StoreID);
							service.FinalState = ReopenedState;
							servicesToInsert.Add(service);
						}
					}
					else
					{
						// For other operations, a missing service is replaced by an empty one for
						// building the operation only; it is never inserted.
						nonDocumented = service == null;
						service = service ?? GetEmptyService(item.Value.ServiceNumber, LoggedUser.User.StoreID);
					}

					var operationType = GetOperationType(item.Value.AssingmentOperation, nonDocumented);
                    // GetOperationType always returns ReopenDelivery, so this branch runs for
                    // every assignment that reaches it.
                    if (operationType == OperationTypeEnum.ReopenDelivery)
                    {
						var model = new MobileOperationReopenDeliveryModel
						{
							PickType = item.Value.PickType.GetIntValue(),
							ServiceFranchise = item.Value.Franchise,
						};
						AddVolumeParameter(item.Value, model);
						var operation = await MobileOperations.MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid());
						operationsToSend.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, operation));
					}
				}
            }
            // Updates and inserts are applied in one batch after the loop.
            await allServices.UpdateListOfEntitiesFromAssignationAsync(servicesToUpdate);
            await allServices.AddListOfEntitiesFromAssignationAsync(servicesToInsert);
            // Reordering happens only if a service was updated or inserted.
            if (servicesToInsert.Count > 0 || servicesToUpdate.Count > 0)
            {
                await ServicesOrderManager.ReorderAsync(allServices.Services.Values);
            }
            // Operations are queued only after the local service list reflects the reopened
            // services.
            await MobileOperationsList.Instance.AddListOfOperationsAsync(operationsToSend);
        }

        public async override Task<string> GetImageIdAsync(string serviceNumber)
        {
            var services = await AllServices.Instance;
            // Numbers known locally get the delivery image, and unknown numbers get the
            // unknown-delivery image.
            return services.Contains(serviceNumber) ? AssignmentTypeBase.IMAGEID_ASSIGNMENT_DELIVERY : AssignmentTypeBase.IMAGEID_ASSIGNMENT_DELIVERY_UNKNOWN;
        }
    }
}
