/*
 * Parses a vehicle barcode into a VehicleBarcode wrapped in a FunctionResult, and tests whether a
 * barcode is a license plate or a route code.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement
{
	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using JalvaNex.Libraries.Utilities.Results;
	using System.Threading.Tasks;

	public interface IVehiclesBarcodesManager
	{
		Task<FunctionResult<VehicleBarcode>> ParseBarcodeAsync(string barcode);
		Task<bool> IsLicensePlateBarcode(string barcode);
		Task<bool> IsRouteCodeBarcode(string barcode);
	}
}
