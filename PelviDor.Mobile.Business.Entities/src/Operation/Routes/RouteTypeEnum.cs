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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Preload = Entry,
        Sincrono = Exit,
        Unknown = 5,
        Arrival = 6,
        Departure = 7,
        Intervention = 8,
        Download = Entry,
        FranchiseRoutes = Exit,
        ROUTE_OPERATION = 11,
        ROUTE_PREPARATION = 12,
        DELIVERY = Entry,
        SHIPPING = Exit,
        DispatchLoading = Exit,
        DispatchOwnerless = Entry,
        Out = 17,
        RouteUnload = 18,
        Pickup = Exit,
        Delivery = Entry,
    }
}
