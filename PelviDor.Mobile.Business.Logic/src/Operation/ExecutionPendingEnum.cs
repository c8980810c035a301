/*
 * Results of checking for a pending execution, valued 0 to 5 in order. The four aliases share
 * values with existing members, so a switch that lists both an alias and its target will not
 * compile.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
	public enum ExecutionPendingEnum
	{
		Pending,
		NonExistent,
		ErrorLoading,
		PendingConfirmedServices,
        AlreadyLoaded,
        PendingPartialCourierDeposit,

        // Names the app's start screen reads the reload result under: a pending execution resumes
        // the services list, one confirming a delivery order the self assignment, a partial courier
        // deposit the courier screen; one that could not be loaded cannot be resumed.
        NormalList = Pending,
        SelfAssignment = PendingConfirmedServices,
        Courier = PendingPartialCourierDeposit,
        Service = ErrorLoading
	}
}
