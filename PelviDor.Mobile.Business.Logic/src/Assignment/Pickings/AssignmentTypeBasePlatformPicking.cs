namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Entities.UserManagement;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Operation;
    using PelviDor.Mobile.Business.Logic.Sync;
    using PelviDor.Mobile.Libraries.Logging;
    using JalvaNex.Libraries.Utilities.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Specialization of <see cref="AssignmentTypeBase"/> that implements common functionality for services of assignment type
    /// related to platform picking.
    /// </summary>
    public abstract class AssignmentTypeBasePlatformPicking : AssignmentTypeBase
    {
        /// <inheritdoc />
        /// <remarks>
        /// Since the operation uploaded to the ALVIVO.WS does not contain the service number (no way to know it <b>when</b> the operation id
        /// uploaded), empty service numbers will be assigned to this kind of services, so <c>MOD</c> operations uploaded to the
        /// ALVIVO.WS will contain the service type indicator (so the WS may use it). However this setting isn't relevant to the local
        /// store, where assignments will be persisted with real service numbers.
        /// </remarks>
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Regularized;

        /// <inheritdoc />
        public override bool CanDeleteAllAssignments => true;

        /// <summary>
        /// Each platform type decides how a loaded assignment's volumes are copied onto the merged
        /// assignment; the loaded type is passed so volumes from related assignment types can be
        /// treated differently.
        /// </summary>
        protected abstract void SetVolumesFromLoadedAssignment(ServiceAssignment assignmentToUpdate, ServiceAssignmentTypeEnum loadedAssignmentType, int totalVolumes, int partialVolumes);

        /// <summary>
        /// Indicates whether loaded assignments of other assignment types are accepted.
        /// </summary>
        protected virtual bool AcceptsDifferentAssignmentTypesOnLoad => true;

        /// <inheritdoc />
        public override string BarcodeLabel => TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Picking");

        /// <inheritdoc />
        public override bool DeleteOnRelatedAssignmentTypes => true;

        /// <inheritdoc />
        /// <remarks>
        /// None of these assignment types allow merges, so merger code may safely be skipped.
        /// </remarks>
        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber) => Task.FromResult(true);

        /// <inheritdoc />
        protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            try
            {
                // Existing assignments of this type and its related types are read before anything
                // is written, so the new ones can be found by comparing with what was stored
                // before this call.
                var existingAssignments = await this.LocalStore.ServiceAssignments.SelectAsync(GetParsedRelatedAssignmentTypes(false)).ConfigureAwait(false);

                var newAssignments = this.GetNewAssignments(existingAssignments, assignments);

                // When local persistence is off, every existing stored assignment is removed and
                // only upload operations are produced.
                var persistAssignments = await GetPersistsAssignmentsInLocalStoreAsync();

                if (persistAssignments)
                {
                    // Assignments whose volumes are all assigned are complete and are removed from
                    // the store; the rest of this type are kept or updated.
                    var assignmentsToDelete = GetAssignmentsToDelete(assignments);
                    // Only assignments of this class's own type are written; related types pass
                    // through without being stored under this type.
                    var assigmentsToUpdateOrInsert = assignments
                        .Where(a => a.TotalVolumes != a.AssignedVolumes && a.AssignmentType == this.AssignmentType)
                        .ToList();

                    // Update or insert runs before delete, so an assignment with all volumes
                    // assigned that was stored earlier is still removed in the same call.
                    await this.LocalStore.ServiceAssignments.UpdateOrInsertAsync(assigmentsToUpdateOrInsert, this.AssignmentType).ConfigureAwait(false);
                    await this.LocalStore.ServiceAssignments.DeleteAsync(assignmentsToDelete, GetParsedRelatedAssignmentTypes(false)).ConfigureAwait(false);
                }
                else
                {
                    await this.LocalStore.ServiceAssignments.DeleteAsync(existingAssignments, GetParsedRelatedAssignmentTypes(false)).ConfigureAwait(false);
                }

                var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

                // For each new assignment, create the corresponding operation
                foreach (var assignment in newAssignments)
                {
                    // The operation type is the same for every new assignment, so it could be
                    // taken out of the loop without a change in result.
                    var operationType = this.GetOperationType(default, true);

                    var model = new MobileOperationArrivalToPlatformModel
                    {
                        ServiceNumber = assignment.Assignment.ServiceNumber,
                        PickType = Convert.ToInt32(assignment.Assignment.PickType),
                        Franchise = LoggedUser.User.StoreID,
                        PartialVolumes = assignment.Assignment.AssignedVolumes,
                        TotalVolumes = assignment.Assignment.TotalVolumes,
                    };

                    var uploadOperation = await MobileOperationsFactory.GetUploadOperationAsync(
                        operationType,
                        model,
                        string.Empty).ConfigureAwait(false);

                    // Details and Information repeat the service number and the user's store so
                    // they travel with the operation outside the model.
                    uploadOperation.Details = assignment.Assignment.ServiceNumber;
                    uploadOperation.Information = LoggedUser.User.StoreID;

                    byte[] bytes = VolumesManagementBase.GetVolumesInfo(assignment.Barcodes);

                    // Volume data is attached only when there is any, so an operation with no
                    // barcodes keeps whatever Volumes value the factory gave it.
                    if (bytes != null)
                    {
                        uploadOperation.Volumes = bytes;
                    }

                    operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperation));
                }

                return operations;
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so callers still see the failure; writes
                // already done to the local store are not rolled back.
                await LoggingManager.Instance.ErrorAsync(e);
                throw;
            }
        }

        /// <inheritdoc />
        protected override Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> RefuseServicesAsync(IEnumerable<ServiceAssignment> assignments) => Task.FromResult(new List<KeyValuePair<OperationTypeEnum, UploadOperation>>());

        /// <inheritdoc />
        protected override Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> DeleteServicesAsync(IEnumerable<ServiceAssignment> assignments) => Task.FromResult(new List<KeyValuePair<OperationTypeEnum, UploadOperation>>());

        /// <inheritdoc />
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            // Assignments are merged by service number, so several stored rows of related types
            // for one service become a single entry.
            var assignmentsDictionary = new Dictionary<string, ServiceAssignment>();
            var assignments = await this.LoadExistingAssignmentsAsync(true);

            foreach (ServiceAssignment assignment in assignments)
            {
                // Types that reject other assignment types only load rows of their own type.
                if (this.AcceptsDifferentAssignmentTypesOnLoad
                    || assignment.AssignmentType == this.AssignmentType
                   )
                {
                    int totalVolumes = assignment.TotalVolumes;
                    int assignedVolumes = assignment.AssignedVolumes;

                    // The first row seen for a service number becomes the merged entry; barcodes
                    // of a different type are cleared because they do not belong to this type's
                    // scan list.
                    if (!assignmentsDictionary.ContainsKey(assignment.ServiceNumber))
                    {
                        if (assignment.AssignmentType != this.AssignmentType)
                        {
                            assignment.Barcodes = new List<string>(); // clear non relevant barcode list
                        }

                        assignmentsDictionary.Add(assignment.ServiceNumber, assignment);
                        this.OnNewLoadedAssignment(assignment);
                    }

                    // From here on, the merged entry is updated even when this row is a duplicate
                    // of a service already seen.
                    var originalAssignment = assignmentsDictionary[assignment.ServiceNumber];

                    // update assignment type to DepartureToPlatform because allows all other types of assignment in store
                    if (originalAssignment.AssignmentType != assignment.AssignmentType && assignment.AssignmentType == this.AssignmentType)
                    {
                        // A row of this class's own type takes over the type and barcodes of an
                        // entry first created from a related type.
                        originalAssignment.AssignmentType = assignment.AssignmentType;
                        List<string> barcodes = assignment.Barcodes ?? new List<string>();
                        originalAssignment.Barcodes = barcodes;
                    }

                    // Every loaded assignment is forced to national retention pick type, whatever
                    // was stored.
                    assignmentsDictionary[assignment.ServiceNumber].PickType = ServicePickTypeEnum.NationalRetention;

                    // Volumes are applied per row, so with duplicates the last row decides the
                    // final value unless the override combines them.
                    this.SetVolumesFromLoadedAssignment(originalAssignment, assignment.AssignmentType, totalVolumes, assignedVolumes);
                }
            }

            if (loadAssignmentList)
            {
                await ServiceAssignmentList.Instance.InitializeAsync(assignmentsDictionary).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Callback for new assignments loaded from the local store
        /// </summary>
        /// <param name="loadedAssignment">Assignment being loaded.</param>
        protected virtual void OnNewLoadedAssignment(ServiceAssignment loadedAssignment)
        {
        }

        /// <summary>
        /// Configures assignments to delete
        /// </summary>
        /// <param name="assignments">All the loaded assignments.</param>
        protected virtual IEnumerable<ServiceAssignment> GetAssignmentsToDelete(IEnumerable<ServiceAssignment> assignments)
        {
            // Complete means every volume is assigned, for example 3 of 3; 2 of 3 is kept.
            return assignments.Where(a => a.TotalVolumes == a.AssignedVolumes).ToList();
        }

        public override async Task<bool> HasChangesAsync(Dictionary<string, ServiceAssignment> assignments)
        {
            var existingAssignments = await this.LocalStore.ServiceAssignments.SelectAsync(GetParsedRelatedAssignmentTypes(false));

            var newAssignments = this.GetNewAssignments(existingAssignments, assignments.Values.ToList());

            // Only new assignments count as changes; edits to or removals of existing ones do not.
            return !newAssignments.IsNullOrEmpty();
        }
    }
}
