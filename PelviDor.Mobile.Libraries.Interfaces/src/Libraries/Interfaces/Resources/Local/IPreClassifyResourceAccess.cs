namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Local
{
	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Resources.Local;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <summary>
	/// Defines the <see cref="IPreClassifyResourceAccess" />
	/// </summary>
	public interface IPreClassifyResourceAccess : IResourceAccess<PreClassifyService>
	{
		/// <summary>
		/// Method to delete a service by its guid
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		Task DeleteAsync(Guid guid);

		/// <summary>
		/// Method to delete services by their guids
		/// </summary>
		/// <param name="guids"></param>
		/// <returns></returns>
		Task DeleteAsync(IList<Guid> guids);

		/// <summary>
		/// Method to get the PreClassifyService by the service guid
		/// </summary>
		/// <param name="serviceId"></param>
		/// <returns></returns>
		Task<PreClassifyService> GetPreClassifyServiceAsync(string serviceId);
	}
}
