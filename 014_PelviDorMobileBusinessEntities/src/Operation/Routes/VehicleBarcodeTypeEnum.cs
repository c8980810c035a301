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
        UserFranchise = 5
    }
}
