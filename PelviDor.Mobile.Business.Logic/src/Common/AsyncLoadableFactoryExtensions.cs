/*
 * Gives callers one awaited call for work on lazily loaded services. Each method first awaits
 * LoadAndGetInstanceAsync on an IAsyncLoadableFactory, or GetConfigurationServiceAsync on an
 * IConfigurationServiceLoader. It then forwards its arguments unchanged to a single member of the
 * loaded instance and returns that member's result. Five kinds of target are covered: the
 * parameters manager, the credentials list, the service return types, the local service changes
 * and the configuration service. No state is kept here, and every method starts the load itself,
 * so no setup call has to come first. Whether repeated calls reuse one loaded instance depends on
 * the factory or loader.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.AppCenter;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;

namespace PelviDor.Mobile.Business.Logic.Common
{
	public static class AsyncLoadableFactoryExtensions
	{
		/// <summary>
		/// The default is passed through to GetTypedValueAsync. When it is omitted it is
		/// default(T): GetParamAsync&lt;int&gt;(p) forwards 0, and GetParamAsync&lt;string&gt;(p)
		/// forwards null.
		/// </summary>
		public static async Task<T> GetParamAsync<T>(
			this IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
			ParametersEnum param,
			T defaultValue = default(T))
		{
			IParametersManager manager = await parametersManagerFactory.LoadAndGetInstanceAsync();
			return await manager.GetTypedValueAsync<T>(param, defaultValue);
		}

		/// <summary>
		/// Reads the PropertyValue parameter as a string, with null as its default, and hands it to
		/// the AppUpdateParameter constructor. Any parsing of that string happens in the
		/// constructor, which may therefore receive null.
		/// </summary>
		public static async Task<AppUpdateParameter> GetAppUpdateParameterAsync(
			this IAsyncLoadableFactory<IParametersManager> parametersManagerFactory)
		{
			IParametersManager manager = await parametersManagerFactory.LoadAndGetInstanceAsync();
			string propertyValue = await manager.GetTypedValueAsync<string>(ParametersEnum.PropertyValue, null);
			return new AppUpdateParameter(propertyValue);
		}

		/// <summary>
		/// Forwards to the manager's ExistsAsync. This is a separate check from IsParamValidAsync
		/// below, which forwards to IsParameterValidAsync.
		/// </summary>
		public static async Task<bool> ExistsAsync(
			this IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
			ParametersEnum param)
		{
			IParametersManager manager = await parametersManagerFactory.LoadAndGetInstanceAsync();
			return await manager.ExistsAsync(param);
		}

		public static async Task<bool> IsParamValidAsync(
			this IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
			ParametersEnum param)
		{
			IParametersManager manager = await parametersManagerFactory.LoadAndGetInstanceAsync();
			return await manager.IsParameterValidAsync(param);
		}

		/// <summary>
		/// Only loading the list is asynchronous. The lookup itself is synchronous and yields a
		/// CredentialCheckEnum rather than a plain bool.
		/// </summary>
		public static async Task<CredentialCheckEnum> CredentialExistsAsync(
			this IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
			Credentials credentials)
		{
			ICredentialsList credentialsList = await credentialsListFactory.LoadAndGetInstanceAsync();
			return credentialsList.CredentialExists(credentials);
		}

		/// <summary>
		/// Awaits the list's own asynchronous update, so the returned task completes only after the
		/// password change has finished.
		/// </summary>
		public static async Task UpdateUserPasswordAsync(
			this IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
			string userName,
			string password)
		{
			ICredentialsList credentialsList = await credentialsListFactory.LoadAndGetInstanceAsync();
			await credentialsList.UpdateUserPasswordAsync(userName, password);
		}

		public static async Task<Credentials> GetCredentialsAsync(
			this IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
			string userName)
		{
			ICredentialsList credentialsList = await credentialsListFactory.LoadAndGetInstanceAsync();
			return credentialsList.GetCredentials(userName);
		}

		/// <summary>
		/// Does the same lookup as GetCredentialsAsync, keyed by loggedUser.User.Username. Both
		/// loggedUser and its User must therefore be non-null.
		/// </summary>
		public static async Task<Credentials> GetLoggedUserCredentialsAsync(
			this IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
			ILoggedUser loggedUser)
		{
			ICredentialsList credentialsList = await credentialsListFactory.LoadAndGetInstanceAsync();

			return credentialsList.GetCredentials(loggedUser.User.Username);
		}

		public static async Task ResetUserPasswordAsync(
			this IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
			string userName)
		{
			ICredentialsList credentialsList = await credentialsListFactory.LoadAndGetInstanceAsync();
			await credentialsList.ResetUserPasswordAsync(userName);
		}

		/// <summary>
		/// Unlike the other credential lookups, the list member is itself asynchronous, and its
		/// result is awaited and passed back.
		/// </summary>
		public static async Task<System.Collections.Generic.IEnumerable<Credentials>> GetFrachiseCredentialsAsync(
			this IAsyncLoadableFactory<ICredentialsList> credentialsListFactory,
			string franchiseId)
		{
			ICredentialsList credentialsList = await credentialsListFactory.LoadAndGetInstanceAsync();
			return await credentialsList.GetFrachiseCredentials(franchiseId);
		}

		/// <summary>
		/// The answer comes synchronously from the loaded return-types instance, keyed by the
		/// return type id string.
		/// </summary>
		public static async Task<bool> MustAskReturnAsync(
			this IAsyncLoadableFactory<IServiceReturnTypes> serviceReturnTypesListFactory,
			string returnTypeId)
		{
			IServiceReturnTypes serviceReturnTypes = await serviceReturnTypesListFactory.LoadAndGetInstanceAsync();
			return serviceReturnTypes.MustAskReturn(returnTypeId);
		}

		public static async Task<string> GetDescriptionAsync(
			this IAsyncLoadableFactory<IServiceReturnTypes> serviceReturnTypesListFactory,
			string returnTypeId)
		{
			IServiceReturnTypes serviceReturnTypes = await serviceReturnTypesListFactory.LoadAndGetInstanceAsync();
			return serviceReturnTypes.GetDescription(returnTypeId);
		}

		/// <summary>
		/// Returns whatever MorphChanges produces for the given service entity, once the
		/// local-changes store has been loaded.
		/// </summary>
		public static async Task<ServiceEntity> MorphChangesAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			ServiceEntity service)
		{
			IAllServiceLocalChanges servicesLocalChanges =
				await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			return servicesLocalChanges.MorphChanges(service);
		}

		/// <summary>
		/// RemoveServiceAsync, RemoveAllServicesAsync and RemoveServicesAsync await only the load.
		/// The removal call itself is synchronous.
		/// </summary>
		public static async Task RemoveServiceAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			string serviceNumber)
		{
			IAllServiceLocalChanges servicesLocalChanges =
				await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			servicesLocalChanges.RemoveService(serviceNumber);
		}

		public static async Task RemoveAllServicesAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory)
		{
			IAllServiceLocalChanges servicesLocalChanges =
				await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			servicesLocalChanges.RemoveAllServices();
		}

		/// <summary>
		/// The list of service numbers is passed as is to RemoveListOfServices.
		/// </summary>
		public static async Task RemoveServicesAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			System.Collections.Generic.List<string> serviceNumbers)
		{
			IAllServiceLocalChanges servicesLocalChanges =
				await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			servicesLocalChanges.RemoveListOfServices(serviceNumbers);
		}

		/// <summary>
		/// Awaits the store's own asynchronous state change, so callers can wait until it
		/// completes.
		/// </summary>
		public static async Task ChangeServiceStateAsync(this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			ServiceEntity service,
			ServiceStateTypeEnum serviceState)
		{
			IAllServiceLocalChanges servicesLocalChanges =
				await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			await servicesLocalChanges.ChangeServiceStateAsync(service, serviceState);
		}

		/// <summary>
		/// The caller's IAllServices instance is passed along unchanged, together with the service
		/// number, franchise id and user id.
		/// </summary>
		public static async Task ChangeServiceFranchiseAsync(this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory, string serviceNumber, string franchiseId, string userId, IAllServices allServices)
		{
			IAllServiceLocalChanges servicesLocalChanges = await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			await servicesLocalChanges.ChangeServiceFranchiseAsync(serviceNumber, franchiseId, userId, allServices);
		}

		public static async Task<ServiceLocalChange> GetChangeAsync(this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory, string serviceNumber)
		{
			IAllServiceLocalChanges servicesLocalChanges = await servicesLocalChangesFactory.LoadAndGetInstanceAsync();

			return servicesLocalChanges.GetChange(serviceNumber);
		}

		/// <summary>
		/// ChangeExists answers synchronously for a single service number.
		/// </summary>
		public static async Task<bool> ChangeExistsAsync(this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory, string serviceNumber)
		{
			IAllServiceLocalChanges servicesLocalChanges = await servicesLocalChangesFactory.LoadAndGetInstanceAsync();

			return servicesLocalChanges.ChangeExists(serviceNumber);
		}

		/// <summary>
		/// updateCompletionTries defaults to true and is forwarded as given, together with the
		/// anomaly state, notes and user id.
		/// </summary>
		public static async Task AddServiceIssueAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			string serviceNumber, Entities.Sync.Anomalies.States currentState,
			string notes, string userId, IAllServices allServices, bool updateCompletionTries = true)
		{
			IAllServiceLocalChanges servicesLocalChanges = await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			await servicesLocalChanges.AddServiceIssueAsync(serviceNumber, currentState, notes, userId, allServices, updateCompletionTries);
		}

		public static async Task ChangeVolumesStateAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			ServiceExecution serviceExecution,
			ServiceStateTypeEnum state)
		{
			IAllServiceLocalChanges servicesLocalChanges = await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			await servicesLocalChanges.ChangeVolumesStateAsync(serviceExecution, state);
		}

		/// <summary>
		/// Checks by service number and volume number, synchronously, once the store has been
		/// loaded.
		/// </summary>
		public static async Task<bool> VolumeExistsAsync(
			this IAsyncLoadableFactory<IAllServiceLocalChanges> servicesLocalChangesFactory,
			string serviceNumber, int volumeNumber)
		{
			IAllServiceLocalChanges servicesLocalChanges = await servicesLocalChangesFactory.LoadAndGetInstanceAsync();
			return servicesLocalChanges.VolumeExists(serviceNumber, volumeNumber);
		}

		/// <summary>
		/// The four configuration helpers fetch the configuration service through the loader on
		/// every call before reading or writing.
		/// </summary>
		public static async Task<int> GetLastCurrentMainPageRecordAsync(
			this IConfigurationServiceLoader configurationServiceLoader)
		{
			var config = await configurationServiceLoader.GetConfigurationServiceAsync();
			return config.GetLastCurrentMainPageRecord();
		}

		/// <summary>
		/// The setter is awaited, so the returned task completes only after the store call has
		/// finished.
		/// </summary>
		public static async Task SetLastCurrentPageMainRecordAsync(
			this IConfigurationServiceLoader configurationServiceLoader, int mainPageIndex)
		{
			var config = await configurationServiceLoader.GetConfigurationServiceAsync();
			await config.SetLastCurrentPageMainRecord(mainPageIndex);
		}

		/// <summary>
		/// The visible field ids are looked up per user and per list id.
		/// </summary>
		public static async Task<System.Collections.Generic.List<string>> GetServicesVisibleFieldsAsync(
			this IConfigurationServiceLoader configurationServiceLoader,
			string user, string listId)
		{
			var config = await configurationServiceLoader.GetConfigurationServiceAsync();
			return config.GetServicesVisibleFields(user, listId);
		}

		public static async Task SetServicesVisibleFieldsAsync(
			this IConfigurationServiceLoader configurationServiceLoader,
			string user, string listId, System.Collections.Generic.List<string> fieldsIds)
		{
			var config = await configurationServiceLoader.GetConfigurationServiceAsync();
			await config.SetServicesVisibleFieldsAsync(user, listId, fieldsIds);
		}
	}
}
