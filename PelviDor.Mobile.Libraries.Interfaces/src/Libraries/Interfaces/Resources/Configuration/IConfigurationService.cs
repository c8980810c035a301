/*
 * Persistent store for device and per-user settings: database paths and check times, visible
 * service fields, generic config values, the last user, update state, credentials, push
 * registration, ordering preferences and routing API usage. Most reads are synchronous, while most
 * writes are async Set…Async calls paired with a getter. The update state is exposed both as a
 * settable property and through an async setter, alongside an UpdateStarted event typed by the
 * delegate declared after the interface.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration {
	using PelviDor.Mobile.Resources.Configuration;
	using PelviDor.Mobile.Business.Entities.UserManagement;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using PelviDor.Mobile.Business.Entities.Common;

	public interface IConfigurationService {

		#region Main DB

		/// <summary>
		/// Both path getters take a default path from the caller.
		/// </summary>
		string GetLastDBPath(string defaultPath);
		string GetMainDBPath(string defaultPath);

		Task SetLastDBPathAsync(string location);

		/// <summary>
		/// The file-check and time-check dates are separate values, and only the file-check date
		/// has a reset call.
		/// </summary>
		Task SetLastFileCheckAsync(DateTime date);
		Task SetLastTimeCheckAsync(DateTime date);

		Task<DateTime> GetLastFileCheckAsync();
		Task<DateTime> GetLastTimeCheckAsync();

		Task ResetLastFileCheckAsync();

		#endregion

		#region Services

		/// <summary>
		/// Visible fields are kept for each user and list id pair, as a list of field ids.
		/// </summary>
		List<string> GetServicesVisibleFields(string user, string listId);
		Task SetServicesVisibleFieldsAsync(string user, string listId, List<string> fieldsIds);

		#endregion

		#region Configuration

		int GetSleepTimeout();
		int GetTerminalValidation();
		/// <summary>
		/// Generic values are strings read with a caller-supplied default, and the user-scoped
		/// variants take the user name first.
		/// </summary>
		Task<string> GetConfigValueAsync(string config, string defaultValue);
		Task<string> GetUserConfigValueAsync(string user, string config, string defaultValue);
		Task SetUserConfigValueAsync(string user, string config, string value, bool keepPreviousValue);
		/// <summary>
		/// keepPreviousValue is the same flag that IGeneralConfiguration.SetConfigurationValueAsync
		/// takes.
		/// </summary>
		Task SetConfigValueAsync(string config, string value, bool keepPreviousValue);
		bool GetValidESN();
		Task SetValidESNAsync(bool valid);
		Task SetAppVersionAsync(string version);
		Task SetTerminalValidationAsync(int value);

		#endregion

		#region Last User

		string GetLastUser();
		Task SetLastUserAsync(string user);

		#endregion

		#region Update State

		Task SetUpdateStateAsync(UpdateStateEnum updateState);
		/// <summary>
		/// The update state can be set through this property or through SetUpdateStateAsync above.
		/// </summary>
		UpdateStateEnum UpdateState { get; set; }

		/// <summary>
		/// Subscribers receive an UpdateStateEnum through UpdateStartedDelegate.
		/// </summary>
		event UpdateStartedDelegate UpdateStarted;

		#endregion

		#region Credentials

		UserInfo GetUser();
		Task SetUserAsync(UserInfo user);

		#endregion

		#region Image Info

		ProcessImageInfo ImageInfo { get; set; }
		int ProcessCompleteResult { get; set; }

		#endregion

		#region Registration ID

		string GetPushRegistrationID();
		Task SetPushRegistrationIDAsync(string registrationID);

		#endregion

		#region Settings

		bool GetIsRegisteredForPush();
		Task SetIsRegisteredForPushAsync(bool isRegistered);

		#endregion

		#region Operations

		/// <summary>
		/// The services order is kept per user, while the manual-order flag and the two
		/// remember-assignment flags take no user.
		/// </summary>
		int GetServicesOrder(string user);
		Task SetServicesOrderAsync(string user, int servicesOrder);

		bool GetHasManualOrder();
		Task SetHasManualOrderAsync(bool hasManualOrder);

		bool GetRememberPickingsAssignments();
		Task SetRememberPickingsAssignmentsAsync(bool rememberPickingsAssignments);

		bool GetRememberDeliveriesAssignments();
		Task SetRememberDeliveriesAssignmentsAsync(bool rememberDeliveriesAssignments);

		#endregion

		#region Last User

		/// <summary>
		/// The last logged user ids come back as a single string.
		/// </summary>
		string GetLastLoggedUsersIds();
		Task SetLastLoggedUsersIds(string id);

		#endregion

		#region My Pickings and Deliveries

		int GetLastCurrentMainPageRecord();
		Task SetLastCurrentPageMainRecord(int index);

		#endregion

		#region Selected Operation Types

		/// <summary>
		/// Selected operation types are stored as one string of ids.
		/// </summary>
		Task<string> GetSelectedOperationTypesAsync();
		Task SetSelectedOperationTypesAsync(string ids);

		#endregion

		#region Routing API Usage

		(DateTime lastUseDate, int UsageCount) GetRoutingApiUsage();
		/// <summary>
		/// Routing API usage is a date and a count, written together and read back as a named
		/// tuple.
		/// </summary>
		Task SetRoutingApiUsageAsync(DateTime lastUseDate, int UsageCount);

		#endregion

	}

	/// <summary>
	/// Carries the UpdateStateEnum of an update that has started.
	/// </summary>
	public delegate void UpdateStartedDelegate(UpdateStateEnum updateState);
}
