namespace PelviDor.Mobile.Libraries.Interfaces.UserManagement
{
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Business.Entities.UserManagement;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Configuration;
	using PelviDor.Mobile.Libraries.Interfaces.Common;
	using JalvaNex.Plugins.Barcode;
	using JalvaNex.Plugins.Bluetooth.Core;

	/// <summary>
	/// This interface exposes the service to control the user loggin operations.
	/// </summary>
	public interface ILoggedUser
    {
		/// <summary>
		/// The current user, read together with UserLoggedIn.
		/// </summary>
		UserInfo User { get; }
		bool UserLoggedIn { get; }

		/// <summary>
		/// Compares the given user and franchise with the current user
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="franchiseID"></param>
		/// <returns>True if they match the current user; otherwise, false.</returns>
		bool CompareToCurrentUser(string userID, string franchiseID);

		/// <summary>
		/// Calls the login web service and manage the result.
		/// </summary>
		/// <param name="credentials"></param>
		/// <param name="userResetSync"></param>
		/// <param name="generalConfiguration"></param>
		/// <param name="profileParametersListFactory"></param>
		/// <returns></returns>
		Task<Tuple<CredentialCheckEnum, TerminalValidationEnum>> LoginUserAsync
		(
			Credentials credentials,
			bool userResetSync,
			IGeneralConfiguration generalConfiguration,
			IAsyncLoadableFactory<IProfileParametersList> profileParametersListFactory
		);

		/// <summary>
		/// waitForSynchronization defaults to true. The barcode reader and Bluetooth manager are
		/// passed in so providers can be reset on logoff.
		/// </summary>
		Task LogoffUserAsync(IGeneralConfiguration generalConfiguration,
			IBarcodeReader barcodeReader,
			IBluetoothManager bluetoothManager,
			bool waitForSynchronization = true);

		/// <summary>
		/// Sets the current user by user name only.
		/// </summary>
		Task SetCurrentUserAsync(string username);

		/// <summary>
		/// Tries to log in with the last used user name
		/// </summary>
		/// <returns>Retursn true if the process finished successfully; false otherwise.</returns>
		Task<bool> TryLoginLastUserAsync(IGeneralConfiguration generalConfiguration, IAsyncLoadableFactory<IProfileParametersList> profileParametersListFactory);

		/// <summary>
		/// Takes only the general configuration, unlike TryLoginLastUserAsync, which also needs the
		/// profile parameters factory.
		/// </summary>
		Task TryQuickLoginAsync(IGeneralConfiguration generalConfiguration);

		/// <summary>
		/// Returns the user that was set before the current one.
		/// </summary>
		Task<UserInfo> PreviousUserAsync();
	}

	/// <summary>
	/// Profile parameters, loaded through IAsyncLoadable.
	/// </summary>
	public interface IProfileParametersList : IAsyncLoadable
	{
		/// <summary>
		/// Compares the profiles of two user names.
		/// </summary>
		Task<bool> CompareProfilesAsync(string userName1, string userName2);
		Task<IEnumerable<string>> GetAllowedAnomaliesAsync(bool isDelivery);
		Task<IEnumerable<string>> GetAllowedFinalizePointCornersAsync(bool isDelivery);
		/// <summary>
		/// maxNumberOfFrequentMenus limits how many default options are returned.
		/// </summary>
		Task<IEnumerable<ProfileParameterEnum>> GetDefaultMenuOptionsAsync(int maxNumberOfFrequentMenus);
		Task<ProfileParameter> GetParameterAsync(ProfileParameterEnum param);
		/// <summary>
		/// String overload of the enum lookup.
		/// </summary>
		Task<ProfileParameter> GetParameterAsync(string param);
		Task<List<ProfileParameter>> GetParametersAsync();
		Task<bool> GetParamValueAsync(ProfileParameterEnum param);
		Task<bool> ProfileAllowsDeliveryAssignmentAsync();
		Task<bool> ProfileAllowsPickingAssignmentAsync();
		Task<bool> ProfileAllowsServicesListsAsync();
		Task<bool> UserProfileAllowsServicesAsync();
		/// <summary>
		/// Returns a RouteTypeEnum, not a bool, despite the Allows name.
		/// </summary>
		Task<Business.Entities.Operation.Routes.RouteTypeEnum> UserProfileAllowsVehiclesAsync();
		/// <summary>
		/// The tuple reports whether routes are the main profile, together with the route type.
		/// </summary>
		Task<(bool IsMain, Business.Entities.Operation.Routes.RouteTypeEnum RouteType)> ProfileMainIsRoutesAsync();
	}
}
