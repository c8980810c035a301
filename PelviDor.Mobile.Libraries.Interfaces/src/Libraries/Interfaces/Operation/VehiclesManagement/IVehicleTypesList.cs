/*
 * Provides route vehicle types, with a separate async call for the extra set.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement
{
	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IVehicleTypesList
	{
		Task<IEnumerable<VehicleType>> GetVehicleTypesAsync();
		Task<IEnumerable<VehicleType>> GetExtraVehicleTypesAsync();
	}
}
