/*
 * Lists route platforms and resolves the current user's platform, both asynchronously.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement
{
	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public interface IPlatformsList
	{
		Task<IEnumerable<Platform>> GetPlatformsAsync();
		Task<Platform> GetCurrentUserPlatformAsync();
	}
}
