/*
 * Defines the point-corner pickup removal type. It shows the point-corner list, and every service
 * gets the same image id and the RemovePickingFromPointCornerOperation type whatever arguments are
 * passed.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    /// <summary>
    /// Tipo de asignación para crear retiradas de btt de paquetería en punto rincón.
    /// </summary>
    internal class AssignmentTypeRemovePickingsFromPointCorner : AssignmentTypeBasePickingInPointCorner
    {
        /// <inheritdoc />
        public override ServiceAssignmentTypeEnum AssignmentType => ServiceAssignmentTypeEnum.RemovePickingsFromPointCorner;
        
        /// <inheritdoc />
        public override bool ShowPointCornerList => true;

        /// <inheritdoc />
        public override Task<string> GetImageIdAsync(string serviceNumber)
        {
            // The image id does not depend on whether the service is known.
            return Task.FromResult(IMAGEID_ASSIGNMENT_REMOVEPICKINGINPOINTCORNER);
        }
        
        /// <inheritdoc />
        public override OperationTypeEnum GetOperationType(ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // Both arguments are ignored, so deleted records and non-documented services map to
            // this same type.
            return OperationTypeEnum.RemovePickingFromPointCornerOperation;
        }
    }
}
