/*
 * Defines the assignment type for departures towards a point corner destination, reusing the
 * shared point-corner delivery behaviour.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal class AssignmentTypeDepartureToPointCornerDestination : AssignmentTypeBaseDeliveryInPointCorner 
    {
        public override ServiceAssignmentTypeEnum AssignmentType
        {
            get
            {
                return ServiceAssignmentTypeEnum.DEPARTURETOPOINTCORNERDESTINATION;
            }
        }

        /// <summary>
        /// Both arguments are ignored; every operation maps to the point-corner destination type.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.PICKDISTPOINTCORNERDESTINATION;
        }

        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            // The same image id is returned whatever the service number.
            return Task.FromResult(IMAGEID_ASSIGNMENT_DELIVERYONE);
        }
    }
}
