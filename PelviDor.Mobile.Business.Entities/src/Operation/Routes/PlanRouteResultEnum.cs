/*
 * Outcome of planning a route, where Error and DailyLimitExceeded take the values 1 and 2.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public enum PlanRouteResultEnum
    {
        Finished = 0,
        Error,
        DailyLimitExceeded
    }
}
