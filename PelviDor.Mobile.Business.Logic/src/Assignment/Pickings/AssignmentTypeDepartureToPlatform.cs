/*
 * Handles departure-to-platform picking assignments on top of the platform-picking base. LoadAsync
 * first reads a profile parameter into _arrivalToPlatformAllowed. That value decides whether
 * arrival-to-platform assignments count as related types and whether the user may choose local
 * persistence; the base load then runs. The persistence choice is written to the configuration
 * service and read back by GetPersistsAssignmentsInLocalStoreAsync, which the base
 * AddServicesAsync uses to decide between keeping unfinished assignments and deleting all existing
 * ones. Operations are built from the logged user's store rather than the assignment's franchise.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Entities.UserManagement;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Sync;
    using JalvaNex.Libraries.Utilities.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Specialization of <see cref="AssignmentTypeBase"/> that implements the common behaviour for services related with the
    /// departure to platform.
    /// </summary>
    public class AssignmentTypeDepartureToPlatform : AssignmentTypeBasePlatformPicking
    {
        /// <summary>
        /// Defaults to true, so before LoadAsync reads the profile, arrival-to-platform is treated
        /// as related and the persistence choice is offered.
        /// </summary>
        private bool _arrivalToPlatformAllowed = true;

        /// <inheritdoc />
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Regularized;

        /// <inheritdoc />
        public override bool CanSelectFranchise => true;

        /// <inheritdoc />
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.DepartureToPlatform;

        /// <inheritdoc />
        public override IEnumerable<ServiceAssignmentTypeEnum> RelatedAssignmentTypes
        {
            get
            {
                // The list is rebuilt on every get, so it follows the current flag; with the flag
                // false only DepartureToPlatform is returned.
                var assignments = new List<ServiceAssignmentTypeEnum>
                {
                    ServiceAssignmentTypeEnum.DepartureToPlatform,
                };
                if (_arrivalToPlatformAllowed)
                {
                    assignments.Add(ServiceAssignmentTypeEnum.ArrivalToPlatform);
                }

                return assignments;
            }
        }

        /// <inheritdoc />
        public override bool CanChooseIfLocalPersistenceIsUsed => _arrivalToPlatformAllowed;

        public override string CanChooseIfLocalPersistenceIsUsedDescription => TextSource.GetText("Label_Item_RememberAssigns_Pickings_SelfAssign");

        /// <inheritdoc />
        public override bool ShowFranchise => true;

        /// <inheritdoc />
        protected override bool AcceptsDifferentAssignmentTypesOnLoad => false;

        /// <inheritdoc />
        public override bool CreateImmeadiateMoOnServiceRefused => true;

        /// <inheritdoc />
        public override bool ShowAcceptIconOnSubmit => true;

        /// <inheritdoc />
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Both arguments are ignored; every assignment operation maps to departure to
            // platform.
            return OperationTypeEnum.OperationDepartureToPlatform;
        }

        /// <inheritdoc />
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            if (operationType == OperationTypeEnum.OperationDepartureToPlatform)
            {
                // The franchise is the logged user's store, not the assignment's franchise.
                var model = new MobileOperationArrivalToPlatformModel
                {
                    PickType = assignment.PickType.GetIntValue(),
                    Franchise = LoggedUser.User.StoreID,
                    Notes = assignment.Notes
                };

                return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, model, Guid.NewGuid()).ConfigureAwait(false);
            }

            // Any other operation type yields no upload operation.
            return null;
        }

        /// <inheritdoc />
        public override async Task SetLocalStorePersistenceAsync(bool persistInLocalStore)
        {
            var configService = await GetConfigServiceAsync();

            // The stored flag is what GetPersistsAssignmentsInLocalStoreAsync returns later.
            await configService.SetRememberPickingsAssignmentsAsync(persistInLocalStore);
        }


        /// <inheritdoc />
        public override async Task LoadAsync(string defaultFranchise = "", bool loadAssignmentList = true)
        {
            var profileParameters = await GetProfileParametersAsync();

            // Set before the base load so RelatedAssignmentTypes and
            // CanChooseIfLocalPersistenceIsUsed reflect the profile from this point on.
            this._arrivalToPlatformAllowed = await profileParameters.GetParamValueAsync(ProfileParameterEnum.PEAATP);

            await base.LoadAsync(defaultFranchise, loadAssignmentList).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public override Task<string> GetImageIdAsync(string serviceNumber) => Task.FromResult(IMAGEID_ASSIGNMENT_DEPARTURETOPLATFORM);

        /// <inheritdoc />
        public override string GetFranchiseDescription(string franchiseId)
        {
            // The franchise id is inserted into the origin-franchise template.
            return TextSource.GetText("Label_Item_Assignment_FranchiseFrom_Template").SafeFormatTemplate(franchiseId);
        }

        /// <inheritdoc />
        public override string GetFranchisePickDescription(bool anyFranchisePicked, string franchiseId = "")
        {
            // When any franchise may be picked the generic label is used and franchiseId is
            // ignored.
            if (anyFranchisePicked)
            {
                return TextSource.GetText("Label_Item_Assignment_PickOriginFranchise_Any");
            }

            return TextSource.GetText("Label_Item_Assignment_PickOriginFranchise_Picked").SafeFormatTemplate(franchiseId);
        }

        /// <inheritdoc />
        protected override void SetVolumesFromLoadedAssignment(ServiceAssignment assignmentToUpdate, ServiceAssignmentTypeEnum loadedAssignmentType, int totalVolumes, int partialVolumes)
        {
            // Only the assigned count is overwritten; the total and the loaded type are ignored.
            // With a loaded total of 5 and partial of 2, AssignedVolumes becomes 2, so when
            // persisting, AddServicesAsync keeps the assignment; with 5 and 5 it would be deleted
            // instead.
            assignmentToUpdate.AssignedVolumes = partialVolumes;
        }

        /// <inheritdoc />
        public override async Task<bool> GetPersistsAssignmentsInLocalStoreAsync()
        {
            var configService = await GetConfigServiceAsync();

            // The value comes from the remember-pickings setting stored by
            // SetLocalStorePersistenceAsync.
            return configService.GetRememberPickingsAssignments();
        }
    }
}
