namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// None is 0, so it is the default value.
    /// </summary>
    public enum RouteTypeEnum
    {
        None = 0,
        Entry = 1,
        Exit = 2,
    }
}
