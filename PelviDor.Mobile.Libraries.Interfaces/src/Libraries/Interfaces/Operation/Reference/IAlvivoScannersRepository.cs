/*
 * Extends the plugin's IScannersRepository with one call that hands it the configurations for each
 * device model.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.Reference
{
	using PelviDor.Mobile.Business.Entities.Common;
	using JalvaNex.Plugins.Barcode.Scanners;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IAlvivoScannersRepository : IScannersRepository
	{
		Task SetDeviceModelsConfigurationAsync(IEnumerable<DeviceModelConfiguration> deviceModelsConfiguration);
	}
}
