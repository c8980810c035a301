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
        Bike = 4
    }
}
