/*
 * Provides route service types, with a separate async call for the extra set.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement
{
	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IServicesTypesList
	{
		Task<IEnumerable<ServiceType>> GetServiceTypesAsync();
		Task<IEnumerable<ServiceType>> GetExtraServiceTypesAsync();
	}
}
