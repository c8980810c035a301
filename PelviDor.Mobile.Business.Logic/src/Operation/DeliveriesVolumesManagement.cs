/*
 * Classifies delivery volumes by state, for the base class's pending and finished volume queries.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	using PelviDor.Mobile.Business.Entities.Operation;

	public class DeliveriesVolumesManagement : VolumesManagementBase
    {
        /// <summary>
        /// A volume in any state other than these two or DELIVERED counts as neither pending nor
        /// finished.
        /// </summary>
        public override bool IsPending(Volume vol)
        {
            return  vol.GetState() == ServiceStateTypeEnum.ENDROUTE ||
                    vol.GetState() == ServiceStateTypeEnum.UNASSIGNED;
        }

        public override bool IsFinished(Volume vol)
        {
            return  vol.GetState() == ServiceStateTypeEnum.DELIVERED;
        }
    }
}
