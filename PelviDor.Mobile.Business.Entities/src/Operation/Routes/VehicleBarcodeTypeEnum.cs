namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// Values are fixed integers from 0 to 5.
    /// </summary>
    public enum VehicleBarcodeTypeEnum
    {
        SecurityRibbon = 0,
        RouteAndLicensePlate = 1,
        Provider = 2,
        ProviderAndLicensePlate = 3,
        Route = 4,
        UserFranchise = 5,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        CarrierVehicle = 6,
        WHVehicle = 7,
        DetailFranchise = 8,
        PlateMediuim = 9,
        PlateLarge = 10,
        Franchise = 11,
        License = 12,
        Ribbon = 13,
        VehicleRibbon = 14,
        Platform = 15,
        FranchiseAndUser = 16,
        FranchiseUser = 17,
    }
}
