/*
 * Handles the arrival of picked goods at a platform by counting received volumes against expected
 * ones, so finished services can drop out. LoadAsync reads a profile parameter into
 * _departureToPlatformAllowed before base loading runs, and that flag decides whether
 * DepartureToPlatform is listed as a related type. Each newly loaded record has both counts
 * zeroed. A record of this type then fills AssignedVolumes, while any other related record fills
 * TotalVolumes. GetAssignmentsToDelete drops entries whose counts match, and every upload is a
 * PickingToPlatform operation tagged with the logged user's store.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using StringExtensions = JalvaNex.Libraries.Utilities.Extensions.StringExtensions;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    public class AssignmentTypeArrivalToPlatform : AssignmentTypeBasePlatformPicking
    {
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ArrivalToPlatform;

        public override IEnumerable<ServiceAssignmentTypeEnum> RelatedAssignmentTypes
        {
            get
            {
                var result = new List<ServiceAssignmentTypeEnum>
                {
                    ServiceAssignmentTypeEnum.ArrivalToPlatform
                };
                // With the flag set, the list reads DepartureToPlatform, ArrivalToPlatform. The
                // flag starts true, so both types are returned until LoadAsync reads the profile
                // parameter.
                if (_departureToPlatformAllowed)
                    result.Insert(0, ServiceAssignmentTypeEnum.DepartureToPlatform);
                return result;
            }
        }

        public override bool CanConfirmAllAssignments => true;
        public override bool MustValidateChangesOnSubmit => true;
        public override bool ShowsCompleteServicesCounter => true;
        public override bool ShowFranchise => true;
        public override bool FilterByFranchise => true;
        public override bool CanSelectFranchise => true;
        public override bool CanSubmitOnlyIfReadVolumes => true;
        public override bool MustAskConfirmationOnExitIfEmpty => false;
        public override bool ShowAcceptIconOnSubmit => true;

        public override OperationTypeEnum GetOperationType(
            ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.PickingToPlatform;
        }

        protected override async Task<UploadOperation> GetMobileOperationModelAsync(
            ServiceAssignment assignment,
            OperationTypeEnum operationType, ServiceEntity service)
        {
            // Only PickingToPlatform, the one type GetOperationType returns, builds an upload; any
            // other operation type gives null.
            if (operationType == OperationTypeEnum.PickingToPlatform)
            {
                // The franchise comes from the logged user's store rather than from the
                // assignment, and each upload gets a fresh Guid.
                var operationsModel = new MobileOperationArrivalToPlatformModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = LoggedUser.User.StoreID,
                    Notes = assignment.Notes
                };
                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, operationsModel, Guid.NewGuid());
            }

            return null;
        }

        private bool _departureToPlatformAllowed = true;

        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            var profileParameters = await GetProfileParametersAsync();

            // This is read before base.LoadAsync so that the flag already holds the profile's
            // value when base loading runs.
            _departureToPlatformAllowed = await profileParameters
                .GetParamValueAsync(ProfileParameterEnum
                    .ConsultarPicosUnitarios);

            await base.LoadAsync(defaultFranchise, loadAssignmentList);
        }

        protected override IEnumerable<ServiceAssignment> GetAssignmentsToDelete(
            IEnumerable<ServiceAssignment> assignments)
        {
            // For example, a total of 4 with 4 assigned is removed, a total of 4 with 3 assigned
            // stays, and a negative total is removed whatever was assigned. ToList fixes the
            // selection at call time.
            return assignments.Where(a => a.TotalVolumes == a.AssignedVolumes || a.TotalVolumes < 0).ToList();
        }

        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_ARRIVALTOPLATFORM);
        }

        public override string GetFranchiseDescription(string franchiseId)
        {
            return StringExtensions.SafeFormatTemplate(
                TextSource.GetText("Label_Item_Assignment_FranchiseFrom_Template"),
                franchiseId);
        }

        public override string GetFranchisePickDescription(bool anyFranchisePicked, string franchiseId = "")
        {
            string franchisePicked;
            // The any case uses a fixed label; otherwise the franchise id is formatted into the
            // picked-origin template.
            if (anyFranchisePicked)
            {
                franchisePicked = TextSource.GetText("Label_Item_Assignment_PickOriginFranchise_Any");
            }
            else
            {
                franchisePicked =
                    StringExtensions.SafeFormatTemplate(
                        TextSource.GetText("Label_Item_Assignment_PickOriginFranchise_Picked"),
                        franchiseId);
            }

            return franchisePicked;
        }

        protected override void SetVolumesFromLoadedAssignment(ServiceAssignment assignmentToUpdate,
            ServiceAssignmentTypeEnum loadedAssignmentType, int totalVolumes, int partialVolumes)
        {
            // A record of this arrival type sets the received count, and any other loaded type,
            // such as DepartureToPlatform, sets the expected total. For example, a departure
            // record with 5 volumes and an arrival record with 5 give 5 of 5, which
            // GetAssignmentsToDelete then removes.
            if (loadedAssignmentType == AssignmentType)
            {
                assignmentToUpdate.AssignedVolumes = partialVolumes;
            }
            else
            {
                assignmentToUpdate.TotalVolumes = partialVolumes;
            }
        }

        protected override void OnNewLoadedAssignment(ServiceAssignment loadedAssignment)
        {
            // Zeroing both counts gives SetVolumesFromLoadedAssignment a known starting point. If
            // nothing later sets either count, the pair of 0 and 0 matches the filter in
            // GetAssignmentsToDelete.
            loadedAssignment.AssignedVolumes = 0;
            loadedAssignment.TotalVolumes = 0;
        }

        public override bool CreateImmeadiateMoOnServiceRefused => true;

        public override Task<bool> GetPersistsAssignmentsInLocalStoreAsync()
        {
            return Task.FromResult(true);
        }
    }
}
