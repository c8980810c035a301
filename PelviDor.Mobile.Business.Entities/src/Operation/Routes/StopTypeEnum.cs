/*
 * Kinds of route stop; the members without values continue from 1 and so take 2 and 3.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public enum StopTypeEnum
    {
        Program = 0,
        PlatformDubbing = 1,
        FranchiseDubbing,
        FranchiseVehicleAdded
    }
}
