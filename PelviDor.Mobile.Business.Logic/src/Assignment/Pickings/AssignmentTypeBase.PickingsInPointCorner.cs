/*
 * Builds the upload operation for a picking registered at a point corner, and fixes the flow flags
 * for that kind of assignment. GetMobileOperationModelAsync fills a point-corner model from the
 * assignment and the currently selected point corner, adds the volume data, and hands the model to
 * MobileOperationsFactory to produce the upload operation.
 */
namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    using PelviDor.Mobile.Business.Entities.Operation;
    using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
    using PelviDor.Mobile.Business.Entities.Sync;
    using PelviDor.Mobile.Business.Logic.MobileOperations;
    using PelviDor.Mobile.Business.Logic.Operation;
    using PelviDor.Mobile.Business.Logic.Sync;
    using PelviDor.Mobile.Libraries.Logging;
    using JalvaNex.Libraries.Utilities.Extensions;
    using System;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Services are not updated when an assignment is added, leaving an empty list needs no
    /// confirmation, services without documents are handled, a refusal creates an operation at
    /// once, and all assignments can be deleted together.
    /// </summary>
    internal abstract class AssignmentTypeBasePickingInPointCorner : AssignmentTypeBasePicking
    {
        /// <inheritdoc />
        protected override bool UpdateServicesOnAssignAdd { get { return false; } }

        /// <inheritdoc />
        public override bool MustAskConfirmationOnExitIfEmpty { get { return false; } }

        /// <inheritdoc />
        public override bool HandlesNonDocumentedServices { get { return true; } }

        /// <inheritdoc />
        public override bool CreateImmeadiateMoOnServiceRefused { get { return true; } }

        /// <inheritdoc />
        public override bool CanDeleteAllAssignments { get { return true; } }

        /// <inheritdoc />
        public override bool ShowAcceptIconOnSubmit { get { return true; } }

        /// <inheritdoc />
        public override string PointCornerHint => TextSource.GetText("Label_Item_Signature_PointCorner_Select_Picking");

        /// <inheritdoc />
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            // Code and type come from the helper's tuple, while the name below is read through a
            // null-conditional, so it stays null when no point corner is selected.
            var (pointCornerCode, pointCornerType) = GetPointCornerInfo();

            MobileOperationInPointCornerModel operation = new MobileOperationInPointCornerModel
            {
                ServiceType = "R",
                PickType = assignment.PickType.GetIntValue(),
                ServiceFranchise = assignment.Franchise,
                AssignmentObservations = assignment.Notes,
                PointCodeOperation = pointCornerCode,
                PointTypeOperation = pointCornerType,
                PointNameOperation = SelectedPointCorner?.Name
            };

            // Volume data goes onto the same model after it is built, so it travels with the
            // upload operation.
            this.AddVolumeParameter(assignment, operation);

            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, operation).ConfigureAwait(false);
        }
    }
}
