/*
 * Data read from a vehicle barcode: type, security ribbon, route, licence plate, provider,
 * franchise and user.
 */
namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    public class VehicleBarcode
    {
        public VehicleBarcodeTypeEnum BarcodeType { get; set; }

        public string SecurityRibbon { get; set; }

        public string Route { get; set; }

        public string LicensePlate { get; set; }
        public string Provider { get; set; }
        public string Franchise { get; set; }
        public string User { get; set; }

        /// <summary>
        /// Every string starts empty rather than null; BarcodeType stays at its enum default.
        /// </summary>
        public VehicleBarcode()
        {
            SecurityRibbon = "";
            Route = "";
            LicensePlate = "";
            Provider = "";
            Franchise = "";
            User = "";
        }
    }
}
