/*
 * Maps the arrival-from-point-corner-origin assignment onto one fixed image id and one fixed
 * operation type, and takes all other behaviour from the point-corner picking base.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    internal class AssignmentTypeArrivalFromPointCornerOrigin : AssignmentTypeBasePickingInPointCorner
    {
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.ArrivalFromPointCornerOrigin;

        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            return Task.FromResult(IMAGEID_ASSIGNMENT_ARRIVALFROMPOINTCORNERORIGIN);
        }
        
        /// <summary>
        /// Neither argument affects the result: every operation is reported as
        /// ArrivalFromPointCornerOrigin.
        /// </summary>
        public override OperationTypeEnum GetOperationType(
            ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            return OperationTypeEnum.ArrivalFromPointCornerOrigin;
        }
    }
}
