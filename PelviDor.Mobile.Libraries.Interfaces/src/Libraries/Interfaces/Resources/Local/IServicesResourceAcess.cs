/*
 * Local store for ServiceEntity records, adding a select by a list of record Guids.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local {
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Resources.Local;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IServicesResourceAcess : IResourceAccess<ServiceEntity> {

		Task<IEnumerable<ServiceEntity>> SelectAsync(List<Guid> recordUIDs);

	}
}
