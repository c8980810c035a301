/*
 * Point-corner delivery type for services arriving at a destination point corner. It reuses its
 * base's model building and differs only in the operation it reports and the icon it shows.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal class AssignmentTypeArrivalFromPointCornerDestination : AssignmentTypeBaseDeliveryInPointCorner
    {
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ArrivalFromPointCornerDestination;

        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Every assignment operation, documented or not, is sent as
            // ServiceLinkedToPointInCorner.
            return OperationTypeEnum.ServiceLinkedToPointInCorner;
        }

        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_DELIVERYTWO);
        }

    }
}
