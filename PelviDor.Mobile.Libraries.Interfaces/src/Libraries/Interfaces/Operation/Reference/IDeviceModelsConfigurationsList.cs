/*
 * Async-loadable source of DeviceModelConfiguration entries, the same type that
 * IAlvivoScannersRepository.SetDeviceModelsConfigurationAsync accepts.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.Reference
{
	using PelviDor.Mobile.Business.Entities.Common;
	using PelviDor.Mobile.Libraries.Interfaces.Common;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IDeviceModelsConfigurationsList : IAsyncLoadable
	{
		Task<IEnumerable<DeviceModelConfiguration>> GetDeviceModelConfigurationsAsync();
	}
}
