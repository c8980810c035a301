/*
 * Removes deliveries from a point corner. The point-corner list is shown, every assignment maps to
 * DeliveryFromDeliveryPointCorner whatever the operation or documentation flag, and every service
 * uses the single-delivery image.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
	internal class AssignmentTypeRemovePointCorner : AssignmentTypeBaseDeliveryInPointCorner
    {
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.RemoveFromPointCorner;

        public override bool ShowPointCornerList => true;

        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
		{
			return OperationTypeEnum.DeliveryFromDeliveryPointCorner;
		}

		public override Task<string> GetImageIdAsync(string serviceNumber)
		{
			return Task.FromResult(AssignmentTypeBase.IMAGEID_ASSIGNMENT_DELIVERYONE);
		}
	}
}
