namespace PelviDor.Mobile.Business.Logic.Operation
{
	public enum ExecutionPendingEnum
	{
		Pending,
		NonExistent,
		ErrorLoading,
		PendingConfirmedServices,
        AlreadyLoaded,
        PendingPartialCourierDeposit
	}
}
