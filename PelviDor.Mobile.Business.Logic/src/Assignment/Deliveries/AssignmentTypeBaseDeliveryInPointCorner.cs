/*
 * Common behaviour for delivery types tied to a point corner. Non-documented services are allowed,
 * no confirmation is asked on an empty exit, and each upload carries the selected point.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal abstract class AssignmentTypeBaseDeliveryInPointCorner : AssignmentTypeBaseDelivery
    {
        /// <summary>
        /// Off for point-corner types; the assign subclass switches it back on.
        /// </summary>
        protected override bool UpdateServicesOnAssignAdd => false;
        public override bool HandlesNonDocumentedServices => true;
        public override bool CreateImmeadiateMoOnServiceRefused => true;
        public override bool MustAskConfirmationOnExitIfEmpty => false;

        public override bool ShowAcceptIconOnSubmit => true;

        public override bool CanDeleteAllAssignments => true;

        public override string PointCornerHint => TextSource.GetText("Label_Item_Signature_PointCorner_Select_Delivery");

        /// <summary>
        /// One model shape serves every operation type, and the type chosen by the subclass's
        /// GetOperationType is only passed through to the factory. Point code and type come from
        /// GetPointCornerInfo, and the name is null when no point corner is selected. Unlike the
        /// other delivery types here, no Guid is passed to the factory.
        /// </summary>
        protected override async Task<UploadOperation> GetMobileOperationModelAsync(ServiceAssignment assignment, OperationTypeEnum operationType, ServiceEntity service)
        {
            var (pointCode, pointType) = GetPointCornerInfo();
            var mobileModel = new MobileOperationInPointCornerModel
            {
                ServiceType = "E",
                PickType = assignment.PickType.GetIntValue(),
                ServiceFranchise = assignment.Franchise,
                AssignmentObservations = assignment.Notes,
                PointCodeOperation = pointCode,
                PointTypeOperation = pointType,
                PointNameOperation = SelectedPointCorner?.Name
            };

            AddVolumeParameter(assignment, mobileModel);

            return await MobileOperationsFactory.GetUploadOperationAsync(service, operationType, mobileModel);
        }
    }
}
