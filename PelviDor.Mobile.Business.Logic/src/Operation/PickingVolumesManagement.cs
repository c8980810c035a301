/*
 * Classifies picking volumes by state, so the base class can list pending and finished volumes.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using PelviDor.Mobile.Business.Entities.Operation;

	public class PickingVolumesManagement : VolumesManagementBase
    {
        /// <summary>
        /// States other than ASSIGNED, WAITING and PICKED_UP put a volume in neither list.
        /// </summary>
        public override bool IsPending(Volume vol)
        {
            return  vol.GetState() == ServiceStateTypeEnum.ASSIGNED ||
                    vol.GetState() == ServiceStateTypeEnum.WAITING;
        }

        public override bool IsFinished(Volume vol)
        {
            return  vol.GetState() == ServiceStateTypeEnum.PICKED_UP;
        }
    }
}
