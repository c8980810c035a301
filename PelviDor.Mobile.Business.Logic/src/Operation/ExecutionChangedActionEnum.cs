/*
 * Execution-change actions; GotoMain and ReloadServices reuse the values of Terminate and Review.
 */
namespace PelviDor.Mobile.Business.Logic.Operation
{
    public enum ExecutionChangedActionEnum
    {
        Terminate,
        Review,
        None,
        GotoMain = Terminate,
        ReloadServices = Review,
    }
}
