/*
 * Drives the arrival-from-platform assignment screen. It merges each service's stored records into
 * one list entry, writes the screen's state back to the local store, and turns new scans into
 * arrival upload operations. LoadAsync has to run first: it reads the profile flag that decides
 * whether Delivery counts as a related type, and the other members read that flag through
 * RelatedAssignmentTypes. AddServicesAsync and HasChangesAsync both compare the screen's entries
 * with the stored records of the related types.
 */
using PelviDor.Mobile.Business.Entities.Operation;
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
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    public class AssignmentTypeArrivalFromPlatform : AssignmentTypeBase
    {
        /// <summary>
        /// Defaults to true, so Delivery counts as a related type until LoadAsync replaces it with
        /// the profile parameter value.
        /// </summary>
        bool _pickFromPlatformAllowed = true;
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Delivery;

        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ArrivalFromPlatform;

        public override bool CanSelectFranchise => true;

        /// <summary>
        /// Delivery is inserted at the front only when the flag is set. The result is either
        /// [Delivery, ArrivalFromPlatform] or just [ArrivalFromPlatform], so the value can change
        /// once LoadAsync has read the profile.
        /// </summary>
        public override IEnumerable<ServiceAssignmentTypeEnum> RelatedAssignmentTypes
        {
            get
            {
                var relatedTypes = new List<ServiceAssignmentTypeEnum>() { ServiceAssignmentTypeEnum.ArrivalFromPlatform };
                if (_pickFromPlatformAllowed)
                    relatedTypes.Insert(0, ServiceAssignmentTypeEnum.Delivery);
                return relatedTypes;
            }
        }
        public override bool CanDeleteAllAssignments => true;
        public override bool FilterByFranchise => true;
        public override bool CanConfirmAllAssignments => true;

        public override bool MustValidateChangesOnSubmit => true;
        public override bool ShowsCompleteServicesCounter => true;
        public override bool ShowFranchise => true;

        public override bool CanSubmitOnlyIfReadVolumes => true;

        public override string BarcodeLabel => TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Delivery");

        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override bool DeleteOnRelatedAssignmentTypes => true;

        public override bool ShowAcceptIconOnSubmit => true;
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        /// <summary>
        /// Every call maps to ArrivalFromPlatform, whatever the operation or documentation flag, so
        /// AddServicesAsync always builds that one type.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.ArrivalFromPlatform;
        }

        /// <summary>
        /// Only the arrival operation gets a model, built from the assignment's pick type,
        /// franchise and notes with a fresh Guid; any other type yields null.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            if (operationType == OperationTypeEnum.ArrivalFromPlatform)
            {
                return await MobileOperationsFactory.GetUploadOperationAsync(service,
                    operationType,
                    new MobileOperationArrivalFromPlatformModel
                    {
                        PickType = assignment.PickType.GetIntValue(),
                        Franchise = assignment.Franchise,
                        Notes = assignment.Notes
                    },
                    Guid.NewGuid());
            }
            return null;
        }

        /// <summary>
        /// Any service number is accepted here, unlike the delivery types, which check the service
        /// catalogue.
        /// </summary>
        public override Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Besides building the list, this refreshes the related-type flag from the
        /// ReceptionAssignmentAllowed profile parameter.
        /// </summary>
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            var paramsProfile = await GetProfileParametersAsync();
            _pickFromPlatformAllowed = await paramsProfile.GetParamValueAsync(ProfileParameterEnum.ReceptionAssignmentAllowed);
            // Keyed by service number, so each service becomes one entry whichever of its records
            // comes first.
            var assignments = new Dictionary<string, ServiceAssignment>();
            foreach (var assignment in await LoadExistingAssignmentsAsync(true))
            {
                // Captured before the entry's counters are zeroed below, because on a first
                // sighting the stored entry is this same object.
                var volumesToAdd = assignment.AssignedVolumes;
                if (!assignments.ContainsKey(assignment.ServiceNumber))
                {
                    // A first record of another type, such as Delivery, starts with an empty
                    // barcode list, so the entry's barcodes come only from arrival records.
                    if (assignment.AssignmentType != AssignmentType)
                    {
                        assignment.Barcodes = new List<string>();
                    }
                    assignments.Add(assignment.ServiceNumber, assignment);
                    assignments[assignment.ServiceNumber].TotalVolumes = 0;
                    assignments[assignment.ServiceNumber].AssignedVolumes = 0;
                }
                // When an arrival record follows an entry started from another type, the entry
                // takes the arrival type and that record's barcodes, with null replaced by an
                // empty list.
                if (assignments[assignment.ServiceNumber].AssignmentType != assignment.AssignmentType &&
                    assignment.AssignmentType == AssignmentType)
                {
                    assignments[assignment.ServiceNumber].AssignmentType = assignment.AssignmentType;
                    var barcodes = assignment.Barcodes ?? new List<string>();
                    assignments[assignment.ServiceNumber].Barcodes = barcodes;
                }
                // Arrival records set the scanned count and other records set the expected total.
                // For example, a Delivery record with 5 and an arrival record with 2 give Total 5
                // and Assigned 2. A later record of the same kind replaces the earlier value
                // rather than adding to it.
                if (assignment.AssignmentType == AssignmentType)
                {
                    assignments[assignment.ServiceNumber].AssignedVolumes = volumesToAdd;
                }
                else
                {
                    assignments[assignment.ServiceNumber].TotalVolumes = volumesToAdd;
                }
                // Every entry is shown as a pickup, whatever its stored pick type.
                assignments[assignment.ServiceNumber].PickType = ServicePickTypeEnum.Pickup;
            }

            // Passing false still refreshes the flag but discards the merged dictionary.
            if (loadAssignmentList)
                await ServiceAssignmentList.Instance.InitializeAsync(assignments);
        }
        /// <summary>
        /// Persists the screen's state and returns one upload operation for each new assignment
        /// that GetNewAssignments finds against the stored related records.
        /// </summary>
        protected override async Task<List<KeyValuePair<OperationTypeEnum, UploadOperation>>> AddServicesAsync(IEnumerable<ServiceAssignment> assignments)
        {
            try
            {
                var existingAssignments = await LocalStore.ServiceAssignments.SelectAsync(GetParsedRelatedAssignmentTypes(false));
                // Computed before the writes below, so it reflects the store as it was on entry.
                var newAssignments = this.GetNewAssignments(existingAssignments, assignments);

                // An entry whose scans reach or pass the total, or whose total is negative, is
                // removed; for example, Total 5 with Assigned 5, or Total 0 with Assigned 0, is
                // deleted. Only arrival entries still short of their total, such as 3 of 5, are
                // updated or inserted. A Delivery entry that is short of its total falls into
                // neither list.
                var assignmentsToDelete = assignments.Where(x => x.AssignedVolumes >= x.TotalVolumes || x.TotalVolumes < 0).ToList();
                var assignmentsToUpdate = assignments.Where(x => x.AssignedVolumes < x.TotalVolumes && x.AssignmentType == AssignmentType).ToList();

                await LocalStore.ServiceAssignments.UpdateOrInsertAsync(assignmentsToUpdate, AssignmentType);
                await LocalStore.ServiceAssignments.DeleteAsync(assignmentsToDelete, GetParsedRelatedAssignmentTypes(false));

                var operations = new List<KeyValuePair<OperationTypeEnum, UploadOperation>>();

                foreach (var knownAssignment in newAssignments)
                {
                    var serviceMobileOperationModel = new MobileOperationArrivalFromPlatformModel
                    {
                        PickType = Convert.ToInt32(knownAssignment.Assignment.PickType),
                        PartialVolumes = knownAssignment.Assignment.AssignedVolumes,
                        TotalVolumes = knownAssignment.Assignment.TotalVolumes,
                        ServiceNumber = knownAssignment.Assignment.ServiceNumber,
                        ServiceFranchise = knownAssignment.Assignment.Franchise
                    };

                    var operationType = GetOperationType(ServiceAssignmentOperationEnum.None, true);
                    var uploadOperation = await MobileOperationsFactory.GetUploadOperationAsync(operationType, serviceMobileOperationModel, "");
                    uploadOperation.Details = knownAssignment.Assignment.ServiceNumber;
                    // Details carries the service number and Information the logged-in user's
                    // store id.
                    uploadOperation.Information = LoggedUser.User.StoreID;
                    // Volume info comes from the new assignment's barcodes; a null result leaves
                    // whatever volumes the factory set.
                    var volumes = VolumesManagementBase.GetVolumesInfo(knownAssignment.Barcodes);
                    if (volumes != null)
                        uploadOperation.Volumes = volumes;
                    operations.Add(new KeyValuePair<OperationTypeEnum, UploadOperation>(operationType, uploadOperation));
                }

                return operations;
            }
            catch (Exception e)
            {
                // The error is logged and then rethrown, so the caller still sees it.
                await LoggingManager.Instance.ErrorAsync(e);
                throw;
            }
        }

        /// <summary>
        /// Reports changes only when GetNewAssignments finds something not yet in the store; a null
        /// or empty result both mean no changes.
        /// </summary>
        public override async Task<bool> HasChangesAsync(Dictionary<string, ServiceAssignment> assignments)
        {
            var existingAssignments = await LocalStore.ServiceAssignments.SelectAsync(GetParsedRelatedAssignmentTypes(false));
            var newAssignments = this.GetNewAssignments(existingAssignments,
                assignments.Values.ToList());
            return !newAssignments.IsNullOrEmpty();
        }
        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_ARRIVALFROMPLATFORM);
        }

        public override string GetFranchiseDescription(string franchiseId)
        {
            return TextSource.GetText("Label_Item_Assignment_FranchiseTo_Template").SafeFormatTemplate(franchiseId);
        }
        /// <summary>
        /// Uses the "any" text when anyFranchisePicked is true, otherwise fills the picked template
        /// with the franchise id.
        /// </summary>
        public override string GetFranchisePickDescription(bool anyFranchisePicked, string franchiseId = "")
        {
            return anyFranchisePicked
                            ? TextSource.GetText("Label_Item_Assignment_PickDestinationFranchise_Any")
                            : TextSource.GetText("Label_Item_Assignment_PickDestinationFranchise_Picked").SafeFormatTemplate(
                                  franchiseId);
        }
        /// <summary>
        /// Always true: assignments of this type are kept in the local store.
        /// </summary>
        public override Task<bool> GetPersistsAssignmentsInLocalStoreAsync()
        {
            return Task.FromResult(true);
        }
    }
}
