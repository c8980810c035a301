/*
 * Applies a key configuration, passed as one string, asynchronously.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Device {
	using System.Threading.Tasks;

	public interface IDeviceKeysManager {
		Task ConfigureKeysAsync(string keysConfiguration);
	}
}
