namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Values are 2 and 4, so 0 is not a member.
    /// </summary>
    public enum ArrivalTimeHourTypeEnum
    {
        ETA = 2,
        RoutePlanning = 4,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        PlannedRoute_OptimalArrival = 5,
    }
}
