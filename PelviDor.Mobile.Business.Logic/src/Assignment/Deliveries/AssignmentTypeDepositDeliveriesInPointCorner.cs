/*
 * Defines the assignment type for depositing deliveries in a point corner, reusing the shared
 * point-corner delivery behaviour and showing the point corner list.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Assignment.Deliveries
{
    internal class AssignmentTypeDepositDeliveriesInPointCorner : AssignmentTypeBaseDeliveryInPointCorner
    {
        public override ServiceAssignmentTypeEnum AssignmentType
        {
            get
            {
                return ServiceAssignmentTypeEnum.DEPOSITDELIVERIESINPOINTCORNER;
            }
        }

        public override bool ShowPointCornerList
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Both arguments are ignored; every operation becomes a point-corner deposit.
        /// </summary>
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.PICKDISTPOINTCORNERDEPOSIT;
        }

        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            // The image id is fixed for this type and does not depend on the service number.
            return Task.FromResult(IMAGEID_ASSIGNMENT_DELIVERYTWO);
        }
    }
}
