namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// Values are fixed integers from 0 to 4.
    /// </summary>
    public enum PlannedRouteVehicleTypeEnum
    {
        Truck = 0,
        Car = 1,
        Scooter = 2,
        ByFoot = 3,
        Bike = 4,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Van = 5,
        Moto = 6,
        Foot = 7,
        Motorbike = 8,
        Motorcycle = 9,
        LCV = 10,
        HCV = 11,
        Bicycle = 12,
        OnFoot = 13,
    }
}
