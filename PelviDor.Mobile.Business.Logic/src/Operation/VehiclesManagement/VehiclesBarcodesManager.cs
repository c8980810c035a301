/*
 * Classifies scanned vehicle-management barcodes and extracts their parts with regular
 * expressions. ParseBarcodeAsync first rejects any string that fits none of the accepted shapes.
 * It then tries the specific patterns in a fixed order and falls back to a security ribbon.
 * IsLicensePlateBarcode and IsRouteCodeBarcode parse again and test the resulting type. All the
 * work is synchronous and is returned as completed tasks.
 */
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using JalvaNex.Libraries.Utilities.Results;

namespace PelviDor.Mobile.Business.Logic.Operation.VehiclesManagement
{
    public class VehiclesBarcodesManager :  IVehiclesBarcodesManager
    {
        /// <summary>
        /// Eight to ten ASCII letters or digits. This also matches 8-character route and provider
        /// codes such as R1234567, which is why the security ribbon is tested last.
        /// </summary>
        private const string SecurityRibbonBarcodePattern = @"^[0-9a-zA-Z]{8,10}$";
        /// <summary>
        /// A route, 'R' plus seven digits, directly followed by a plate, 'M' plus six to eight
        /// letters or digits. The captured groups keep their leading letters.
        /// </summary>
        private const string RouteAndLicensePlateBarcodePattern = @"^(?<rout>R[0-9]{7})(?<lic>M[0-9a-zA-Z]{6,8})$";
        private const string ProviderAndLicensePlateBarcodePattern = @"^(?<prov>P[0-9]{7})(?<lic>M[0-9a-zA-Z]{6,8})$";
        private const string RouteBarcodePattern = @"^(?<rout>R[0-9]{7})$";
        /// <summary>
        /// F plus five digits followed by U plus five digits, for example F12345U00042.
        /// </summary>
        private const string UserFranchiseBarcodePattern = @"^(?<franchise>F[0-9]{5})(?<user>U[0-9]{5})$";
        private const string Provider = @"^(?<prov>P[0-9]{7})$";
        /// <summary>
        /// Every pattern is anchored at both ends, so replacing the whole match with one named
        /// group leaves just that group. For example, R1234567MAB1234 becomes R1234567 for the
        /// route or MAB1234 for the plate.
        /// </summary>
        private const string RouteReplacement = @"${rout}";
        private const string LicensePlateReplacement = @"${lic}";
        private const string ProviderReplacement = @"${prov}";
        private const string FranchiseReplacement = @"${franchise}";
        private const string UserReplacement = @"${user}";

        /// <summary>
        /// Each alternative carries its own ^ and $, so a string passes only if one shape matches
        /// it whole. The route-only shape is not listed, but R1234567 still passes through the
        /// security-ribbon alternative.
        /// </summary>
        private static readonly string AllBarcodesPattern = $"{SecurityRibbonBarcodePattern}|{RouteAndLicensePlateBarcodePattern}|{ProviderAndLicensePlateBarcodePattern}|{UserFranchiseBarcodePattern}|{Provider}";
        
        /// <summary>
        /// Patterns are case-sensitive, so a lowercase r1234567 fails the route pattern and is
        /// classified as a security ribbon.
        /// </summary>
        private readonly Regex _securityRibbonRegex = new Regex(SecurityRibbonBarcodePattern);
        private readonly Regex _routeAndLicensePlateRegex = new Regex(RouteAndLicensePlateBarcodePattern);
        private readonly Regex _providerAndLicensePlateRegex = new Regex(ProviderAndLicensePlateBarcodePattern);
        private readonly Regex _routeRegex = new Regex(RouteBarcodePattern);
        private readonly Regex _allBarcodesRegex = new Regex(AllBarcodesPattern);
        private readonly Regex _franchiseUserRegex = new Regex(UserFranchiseBarcodePattern);
        private readonly Regex _provider = new Regex(Provider);

        /// <summary>
        /// Parses the correct barcode to get the property and type of the barcode
        /// </summary>
        /// <param name="barcode">The barcode value</param>
        /// <returns>A new containing a VehicleBarocde entity or error</returns>
        public Task<FunctionResult<VehicleBarcode>> ParseBarcodeAsync(string barcode)
        {
            // Regex.IsMatch throws ArgumentNullException for a null barcode. An empty string or a
            // 7-character code such as ABC1234 returns Error.
            if (!_allBarcodesRegex.IsMatch(barcode))
            {
                return Task.FromResult(FunctionResult<VehicleBarcode>.Error);
            }

            var vehicleBarcode = new VehicleBarcode();

            // Order matters: the combined patterns are tried before the single ones. Anything that
            // passed the gate but matched no specific pattern ends as a security ribbon.
            if (_routeAndLicensePlateRegex.IsMatch(barcode))
            {
                vehicleBarcode.BarcodeType = VehicleBarcodeTypeEnum.RouteAndLicensePlate;
                vehicleBarcode.Route = _routeAndLicensePlateRegex.Replace(barcode, RouteReplacement);
                vehicleBarcode.LicensePlate = _routeAndLicensePlateRegex.Replace(barcode, LicensePlateReplacement);
            }
            else if (_providerAndLicensePlateRegex.IsMatch(barcode))
            {
                vehicleBarcode.BarcodeType = VehicleBarcodeTypeEnum.ProviderAndLicensePlate;
                vehicleBarcode.Provider = _providerAndLicensePlateRegex.Replace(barcode, ProviderReplacement);
                vehicleBarcode.LicensePlate = _providerAndLicensePlateRegex.Replace(barcode, LicensePlateReplacement);
            }
            else if (_routeRegex.IsMatch(barcode))
            {
                vehicleBarcode.BarcodeType = VehicleBarcodeTypeEnum.Route;
                vehicleBarcode.Route = _routeRegex.Replace(barcode, RouteReplacement);
            }
            else if (_franchiseUserRegex.IsMatch(barcode))
            {
                vehicleBarcode.BarcodeType = VehicleBarcodeTypeEnum.FranchiseUser;
                vehicleBarcode.Franchise = _franchiseUserRegex.Replace(barcode, FranchiseReplacement);
                vehicleBarcode.User = _franchiseUserRegex.Replace(barcode, UserReplacement);
            }
            else if (_provider.IsMatch(barcode))
            {
                vehicleBarcode.BarcodeType = VehicleBarcodeTypeEnum.Provider;
                vehicleBarcode.Provider = _providerAndLicensePlateRegex.Replace(barcode, ProviderReplacement);
            }
            else
            {
                // Reached by 8 to 10 character strings that are not route or provider codes, for
                // example ABCD1234.
                vehicleBarcode.BarcodeType = VehicleBarcodeTypeEnum.SecurityRibbon;
                vehicleBarcode.SecurityRibbon = barcode;
            }
            
            return Task.FromResult(FunctionResult<VehicleBarcode>.Success(vehicleBarcode));
        }
        
        /// <summary>
        /// Determine if the barcode is a License Plate barcode or not
        /// </summary>
        /// <param name="barcode"> The barcode string value</param>
        /// <returns>True if it's a license plate barcode, false if not.</returns>
        public async Task<bool> IsLicensePlateBarcode(string barcode)
        {
            var vehicleBarcode = await ParseBarcodeAsync(barcode);
            // Only the two combined types count. A lone plate has no pattern of its own, so it is
            // never reported here; an 8-character one such as MAB12345 parses as a security
            // ribbon.
            return vehicleBarcode.Successful && (vehicleBarcode.Result.BarcodeType == VehicleBarcodeTypeEnum.ProviderAndLicensePlate ||
                   vehicleBarcode.Result.BarcodeType == VehicleBarcodeTypeEnum.RouteAndLicensePlate);
        }

        /// <summary>
        /// Determine if the barcode is a Route code barcode or not
        /// </summary>
        /// <param name="barcode"> The barcode string value</param>
        /// <returns>True if it's a route code barcode, false if not.</returns>
        public async Task<bool> IsRouteCodeBarcode(string barcode)
        {
            var vehicleBarcode = await ParseBarcodeAsync(barcode);
            // True both for R1234567 alone and for a route followed by a plate. A failed parse
            // gives false.
            return vehicleBarcode.Successful && (vehicleBarcode.Result.BarcodeType == VehicleBarcodeTypeEnum.Route ||
                   vehicleBarcode.Result.BarcodeType == VehicleBarcodeTypeEnum.RouteAndLicensePlate);
        }

    }
}
