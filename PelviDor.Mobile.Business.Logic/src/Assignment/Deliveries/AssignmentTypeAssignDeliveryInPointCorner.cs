/*
 * Point-corner delivery type that assigns services into the user's point corner. It shows that
 * point and turns back on the service updates on add that the base switches off.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal class AssignmentTypeAssignDeliveryInPointCorner : AssignmentTypeBaseDeliveryInPointCorner
    {
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.AssignInPointCorner;
        public override bool ShowUserPointCorner => true;
        protected override bool UpdateServicesOnAssignAdd => true;

        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Only the documentation flag picks the operation; the assignment-operation argument
            // is ignored.
            return nonDocumented ? OperationTypeEnum.ServiceNonDocumentedInPointCorner : OperationTypeEnum.ServiceInPointCorner;
        }
    }
}
