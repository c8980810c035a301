/*
 * Confirms pickings by turning the assignment list into a delivery execution instead of creating a
 * mobile operation per service. FinishAssignmentsAsync persists the current assignments, starts an
 * execution spanning the first and last service numbers, adds each service with its pick type and
 * barcodes, then serializes the execution. CancelAssignmentsAsync undoes this by cancelling the
 * execution, deleting the listed assignments from the local store and clearing the list. LoadAsync
 * restores assignments only while a delivery-mode execution is active, which is the state
 * FinishAssignmentsAsync leaves behind.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
    using PelviDor.Mobile.Business.Entities.Operation.Volumes;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Entities.UserManagement;
    using PelviDor.Mobile.Libraries.Logging;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Operation;
    using PelviDor.Mobile.Business.Logic.Sync;
    using JalvaNex.Libraries.Utilities.Extensions;

    public class AssignmentTypeConfirmationPickings : AssignmentTypeBasePicking
    {
        /// <inheritdoc />
        public override bool MustFinishServiceAssignments => true;

        /// <inheritdoc />
        public override bool MustCreateMobileOperation => false;

        /// <inheritdoc />
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ConfirmationPickings;

        /// <inheritdoc />
        public override bool MustAskConfirmationOnExitIfEmpty => false;

        /// <inheritdoc />
        public override bool DeleteOnRelatedAssignmentTypes => true;

        /// <inheritdoc />
        public override bool ShowAcceptIconOnSubmit => false;

        /// <inheritdoc />
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        /// <inheritdoc />
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Both arguments are ignored, so every assignment operation maps to picking
            // confirmation.
            return OperationTypeEnum.OperationConfirmPicking;
        }

        /// <inheritdoc />
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Only a point-corner picking gets a model; any other operation type falls through to
            // null.
            if (operationType == OperationTypeEnum.OperationPickingInPointCorner)
            {
                MobileOperationInPointCornerModel operation = new MobileOperationInPointCornerModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    ServiceFranchise = assignment.Franchise,
                    AssignmentObservations = assignment.Notes
                };

                // A fresh Guid is passed on every call.
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, operation, Guid.NewGuid()).ConfigureAwait(false);
            }

            return null;
        }

        /// <inheritdoc />
        public override async Task FinishAssignmentsAsync()
        {
            // With a null or empty list nothing is persisted and no execution is started.
            if (this.Assignments == null || this.Assignments.Count == 0)
            {
                return;
            }

            // Assignments are stored under this assignment type before the execution begins.
            await this.LocalStore.ServiceAssignments.UpdateOrInsertAsync(this.Assignments.Values.ToList(), this.AssignmentType).ConfigureAwait(false);

            // States and point corners are fetched once and shared by the begin call and every
            // per-service call below.
            var pointCornerStates = await PointCornerStatesList.GetAllPointCornerStatesAsync();
            var pointCorners = await PointCornersList.GetPointCornersAsync();

            // The first and last keys follow the dictionary's enumeration order, so with services
            // A, B and C the execution is opened with A and C.
            await CurrentExecution.Instance.BeginExecutionAsync(
                this.Assignments.First().Key,
                ServiceTypeEnum.AssignmentIt,
                LoggedUser.User.Username,
                this.Assignments.Last().Key,
                pointCornerStates,
                pointCorners,
                ExecutionModeEnum.Delivery);

            foreach (var assignment in this.Assignments)
            {
                // Each service carries its own pick type and barcodes into the execution.
                await CurrentExecution.Instance.AddServiceExecutionAsync(
                    assignment.Key,
                    assignment.Value.PickType,
                    pointCornerStates,
                    pointCorners,
                    assignment.Value.Barcodes,
                    true);
            }

            // Serialization runs after the loop, so the saved execution includes every added
            // service.
            await CurrentExecution.Instance.SerializeAsync();
        }

        /// <inheritdoc />
        public override async Task CancelAssignmentsAsync()
        {
            // Order matters: the deletion reads ServiceAssignmentList.Instance.Assignments, so
            // clearing the list first would leave the local rows in place.
            await CurrentExecution.Instance.CancelExecutionAsync();

            await this.LocalStore.ServiceAssignments.DeleteAsync(ServiceAssignmentList.Instance.Assignments.Values.ToList(), GetParsedRelatedAssignmentTypes(false));

            await ServiceAssignmentList.Instance.ClearAsync();
        }

        /// <inheritdoc />
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            // Outside an active delivery execution nothing is loaded and the list is left
            // untouched.
            if (CurrentExecution.Instance.ExecutionActive && CurrentExecution.Instance.Execution.Mode == ExecutionModeEnum.Delivery)
            {
                var assignments = await this.LoadExistingAssignmentsAsync(false);
                // ToDictionary throws ArgumentException if two loaded assignments share a service
                // number.
                await ServiceAssignmentList.Instance.InitializeAsync(assignments.ToDictionary(assignment => assignment.ServiceNumber, assignment => assignment));
            }
        }

        /// <inheritdoc />
        public override ServiceEntity GetEmptyService(string serviceNumber, string assignedFranchise)
        {
            var service = base.GetEmptyService(serviceNumber, assignedFranchise);

            // Services created without data are marked with the confirmed final state.
            service.FinalState = ConfirmedServiceState;

            return service;
        }

        /// <summary>
        /// Changing the franchise is a no-op here; a completed task is returned.
        /// </summary>
        protected override Task ChangeServiceFranchiseAsync(ServiceEntity service, ServiceAssignment assignment, string userId)
        {
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public override async Task<string> GetImageIdAsync(
            string serviceNumber)
        {
            // The documented image is used when the service number is among all known services,
            // otherwise the non-documented one.
            return (await AllServices.Instance).Contains(serviceNumber) ? IMAGEID_ASSIGNMENT_CONFIRM_PICKING_DOCUMENTED : IMAGEID_ASSIGNMENT_CONFIRM_PICKING_NO_DOCUMENTED;
        }
    }
}
