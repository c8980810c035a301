/*
 * Point-corner picking assignment that shows the user's point corner and updates services when
 * assignments are added. It chooses its image by whether the service number is known, and its
 * operation type by whether the service is non-documented.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Operation;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    internal class AssignmentTypeAssignPickingsInPointCorner : AssignmentTypeBasePickingInPointCorner
    {
        public override ServiceAssignmentTypeEnum AssignmentType =>
            ServiceAssignmentTypeEnum.AssignPickingsInPointCorner;

        public override bool ShowUserPointCorner => true;

        public override async Task<string> GetImageIdAsync(string serviceNumber)
        {
            // A number absent from the AllServices cache gets the unknown-picking image instead.
            var allServices = await AllServices.Instance;
            return allServices.Contains(serviceNumber)
                ? IMAGEID_ASSIGNMENT_PICKING
                : IMAGEID_ASSIGNMENT_PICKING_UNKNOWN;
        }

        public override OperationTypeEnum GetOperationType(
            ServiceAssignmentOperationEnum assignmentOperation, bool nonDocumented)
        {
            // The nonDocumented flag alone chooses between the two point-corner-to-platform
            // operation types; assignmentOperation is not consulted.
            if (nonDocumented)
                return OperationTypeEnum.PickingToPlatformFromPointCornerNonDocumented;
            else
                return OperationTypeEnum.PickingToPlatformFromPointCorner;
        }

        protected override bool UpdateServicesOnAssignAdd => true;
    }
}
