/*
 * Declares the app-wide settings contract, keyed by ConfigurationTypeEnum, with each setting
 * readable as a string or as a ConfigurationBase, all of them exposed as a read-only dictionary,
 * and writes going through SetConfigurationValueAsync or SaveConfigurationsAsync. On top of that
 * generic access it groups typed getters for notification thresholds, culture, frequent menus,
 * barcode types, vibration, incident grouping, route vehicle type and speed factors. It also
 * declares hooks tied to login, logoff and Bluetooth barcode devices.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Configuration {
	using PelviDor.Mobile.Business.Entities.Configuration;
	using JalvaNex.Plugins.Barcode;
	using JalvaNex.Plugins.Bluetooth.Core;
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Threading.Tasks;

	public interface IGeneralConfiguration {

		Task<String> GetConfigurationValueAsync(ConfigurationTypeEnum configType);

		void RefreshConfigurationsDescriptions();

		Task SetConfigurationValueAsync(ConfigurationTypeEnum configurationType, string configStoreKey, string value, bool keepPreviousValue);

		Task<ConfigurationBase> GetConfigurationAsync(ConfigurationTypeEnum configurationType);

		Task<IEnumerable<ConfigurationBase>> GetConfigurationsAsync();

		/// <summary>
		/// Dictionary keys are unique, so there is at most one ConfigurationBase per configuration
		/// type.
		/// </summary>
		ReadOnlyDictionary<ConfigurationTypeEnum, ConfigurationBase> Configurations { get; }

		Task ConfigureBarcodeProvidersOnLogoffAsync();

		/// <summary>
		/// This is the only member that takes the barcode reader, Bluetooth manager and logged
		/// user.
		/// </summary>
		Task InitializeAsync(IBarcodeReader barcodeReader, IBluetoothManager bluetoothManager, UserManagement.ILoggedUser loggedUser);

		Task<ServerChannelInfo> GetCurrentServerChannelAsync();

		List<ServerChannelInfo> GetServerChannelsList();

		string GetBluetoothDisabledKey();

		bool GetIgnoreBluetoothBarcodeProviderUntilLogoffVAlue();

		void SetIgnoreBluetoothProviderUntilLogoff(bool ignore);

		/// <summary>
		/// The device list is split into this async refresh and the synchronous read below.
		/// </summary>
		Task RefreshBluetoothDevicesListAsync();

		List<BluetoothDevice> GetBluetoothDevicesList();

		Task SaveConfigurationsAsync(IEnumerable<ConfigurationBase> configurations);

		Task<double> GetTasksDueNotification();
		Task<double> GetPickingsDueNotification();
		Task<double> GetDeliveriesDueNotification();
		Task<string> GetCurrentCultureAsync();
		Task<string> GetCurrentSyncCultureAsync();
		Task SetConfigsOnUserLoginAsync();
		Task<List<string>> GetCurrentFrequentMenusAsync();
		/// <summary>
		/// Returns an int of the same kind that IProfileParametersList.GetDefaultMenuOptionsAsync
		/// takes as its maximum.
		/// </summary>
		int GetMaxNumberFrequentMenus();

		Task ResetFrequentMenuValueAsync();

		Task<string> GetSelfAssignBarcodeTypeAsync();
		Task<string> GetListBarcodeTypeAsync();

		Task<string> GetVibrationTypeAsync();

		Task<AssignIncidentGroupInfo> GetCurrentAssignIncidentGroupByAsync();

		Task<PlannedRouteVehicleTypeInfo> GetCurrentPlanRouteVehicleTypeAsync();

		Task<double> GetVehicleTypeSpeedFactor(Business.Entities.Operation.Routes.PlannedRouteVehicleTypeEnum vehicleType);
	}
}
