namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Values are 2 and 4, so 0 is not a member.
    /// </summary>
    public enum ArrivalTimeHourTypeEnum
    {
        ETA = 2,
        RoutePlanning = 4
    }
}
