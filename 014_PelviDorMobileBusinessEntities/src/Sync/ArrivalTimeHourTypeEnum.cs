namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Values are 2 and 4, so 0 is not a member.
    /// </summary>
    public enum ArrivalTimeHourTypeEnum
    {
        ETA = 2,
        RoutePlanning = 4,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        PlannedRoute_OptimalArrival = 5,
    }
}
