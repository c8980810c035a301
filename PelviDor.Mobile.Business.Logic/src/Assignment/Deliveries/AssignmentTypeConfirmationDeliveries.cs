/*
 * Handles confirmation deliveries: every service maps to a confirmation operation whose upload
 * carries pick type, franchise and notes, and empty services start confirmed. Finishing stores the
 * assignments, opens a manual delivery execution, registers each assignment in it and serializes
 * it. Cancelling cancels the execution and deletes the stored assignments. Loading repopulates the
 * shared assignment list only while a manual execution is active.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    public class AssignmentTypeConfirmationDeliveries : AssignmentTypeBaseDelivery
    {
        public override bool MustFinishServiceAssignments
        {
            get
            {
                return true;
            }
        }

        public override bool MustCreateMobileOperation
        {
            get
            {
                return false;
            }
        }

        public override ServiceAssignmentTypeEnum AssignmentType
        {
            get
            {
                return ServiceAssignmentTypeEnum.CONFIRMATIONDELIVERIES;
            }
        }

        public override bool MustAskConfirmationOnExitIfEmpty
        {
            get
            {
                return false;
            }
        }

        public override bool DeleteOnRelatedAssignmentTypes
        {
            get
            {
                return true;
            }
        }

        public override bool CreateImmeadiateMoOnServiceRefused
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Both arguments are ignored; every assignment operation, documented or not, maps to a
        /// confirmation.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.CONFIRMATION;
        }

        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Any other operation type yields null instead of an upload operation.
            if (operationType == OperationTypeEnum.CONFIRMATION)
            {
                MobileOperationFinalizeServiceModel mobileOperation = new MobileOperationFinalizeServiceModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = assignment.Franchise,
                    Notes = assignment.Notes
                };

                // Each upload gets a fresh Guid as its operation id.
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileOperation, Guid.NewGuid());
            }
            else
                return null;
        }

        public override async Task FinishAssignmentsAsync()
        {
            // An empty or missing set stores nothing and opens no execution.
            if (Assignments == null || Assignments.Count == 0)
                return;

            // The assignments are stored locally before the execution begins.
            await LocalStore.ServiceAssignments.UpdateOrInsertAsync(Assignments.Values.ToList(), AssignmentType);
            // Fetched once and shared by the execution start and every per-service registration
            // below.
            var pointCorners = await PointCornersList.GetPointCornersAsync();
            var pointCornerStates = await PointCornerStatesList.GetAllPointCornerStatesAsync();

            // The execution is bounded by the first and last keys in dictionary enumeration order
            // and marked manual, which LoadAsync checks for.
            await CurrentExecution.Instance.BeginExecutionAsync(Assignments.First().Key, ServiceTypeEnum.Delivery, LoggedUser.User.Username, Assignments.Last().Key, pointCornerStates, pointCorners, ExecutionModeEnum.Manual);

            foreach (var assignment in Assignments)
            {
                // Runs after BeginExecutionAsync so each service, with its pick type and barcodes,
                // joins the execution just opened.
                await CurrentExecution.Instance.AddServiceExecutionAsync(assignment.Key, assignment.Value.PickType, pointCornerStates, pointCorners, assignment.Value.Barcodes, true);
            }

            // Serialized once, after every service is added, so the saved execution holds the
            // complete list.
            await CurrentExecution.Instance.SerializeAsync();
        }

        public override async Task CancelAssignmentsAsync()
        {
            await CurrentExecution.Instance.CancelExecutionAsync();

            // Deletion reads the shared list's current assignments across the related types, so it
            // must run before ClearAsync empties that list.
            await LocalStore.ServiceAssignments.DeleteAsync(ServiceAssignmentList.Instance.Assignments.Values.ToList(), GetParsedRelatedAssignmentTypes(false));
            await ServiceAssignmentList.Instance.ClearAsync();
        }

        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            // Outside an active manual execution nothing loads, and base loading is skipped as
            // well.
            if (CurrentExecution.Instance.ExecutionActive && CurrentExecution.Instance.Execution.Mode == ExecutionModeEnum.Manual)
            {
                var existingAssignments = await LoadExistingAssignmentsAsync(false);
                // Keyed by service number; ToDictionary throws if two assignments share one.
                await ServiceAssignmentList.Instance.InitializeAsync(existingAssignments.ToDictionary(assignment => assignment.ServiceNumber, assignment => assignment));
            }
        }

        public override ServiceEntity GetEmptyService(string serviceNumber, string assignedFranchise)
        {
            ServiceEntity service = base.GetEmptyService(serviceNumber, assignedFranchise);
            // A service created empty for this type starts already in the confirmed state.
            service.FinalState = ConfirmedServiceState;

            return service;
        }

        protected override Task ChangeServiceFranchiseAsync(ServiceEntity service, ServiceAssignment assignment, string userId)
        {
            // Completes at once, leaving the service's franchise unchanged.
            return Task.FromResult(true);
        }
    }
}
