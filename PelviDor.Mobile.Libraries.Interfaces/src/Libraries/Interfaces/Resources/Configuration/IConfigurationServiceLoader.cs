namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration
{
	using System.Threading.Tasks;

	/// <summary>
	/// Defines the <see cref="IConfigurationServiceLoader" />
	/// </summary>
	public interface IConfigurationServiceLoader
	{
		#region Methods

		/// <summary>
		/// Method to load the configuration service.
		/// </summary>
		Task<IConfigurationService> GetConfigurationServiceAsync();

		#endregion
	}
}
