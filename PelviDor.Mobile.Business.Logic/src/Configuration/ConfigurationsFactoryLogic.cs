/*
 * Builds the registry of configuration entries that the rest of the configuration logic works
 * with, one object per ConfigurationTypeEnum value, each constructed with only the dependencies
 * its own type takes. After the dictionary is filled, InitializeAsync is awaited on every entry,
 * one after another, so each entry's options and default value are ready before the dictionary is
 * handed back. The dictionary is also kept in a static field, which every call replaces. For the
 * Bluetooth devices entry, initialization lists the disabled placeholder plus any bonded devices,
 * and its default value becomes the serialized placeholder, since the placeholder is always put
 * first in that list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    /// <summary>
    /// Holds no state apart from the static registry field, which this class only writes and
    /// returns and never reads back; callers then look entries up by their ConfigurationTypeEnum
    /// key.
    /// </summary>
    public static class ConfigurationsFactoryLogic
    {
        #region Attributes

        /// <summary>
        /// Null until the first InitializeAsync call; each later call swaps in a new dictionary
        /// with new entry objects, so references to an earlier dictionary keep the earlier,
        /// separately initialized entries.
        /// </summary>
        private static Dictionary<ConfigurationTypeEnum, ConfigurationBase> _configurationsTypes;

        #endregion Attributes

        #region Public methods

        /// <summary>
        ///     Initializes the configuration definitions. Warning: Any ConfigurationBase used here MUST ALWAYS
        ///     be added to the _configurationsTypes dictionary list using ConfigurationType enum.
        /// </summary>
        /// <param name="configurationServiceLoader">
        ///     A sevice that contains how and where the info will be
        ///     stored
        /// </param>
        /// <param name="generalConfiguration">The general configuration manager to be used</param>
        /// <param name="textSource">The metodo language text source singleton</param>
        /// <param name="bluetoothManager">
        ///     The neede reference to check if bluetooth functionalities are enabled and list the
        ///     devices
        /// </param>
        /// <param name="barcodeReader">
        ///     The barcodeReader, needed to restart the barcode bluetooth provider when the device
        ///     changes
        /// </param>
        /// <param name="menuOptionsProvider">Provider to get informatino of the menu options</param>
        /// <param name="parametersManager">Common parameters provider</param>
        /// <param name="profileParametersList">Provider to get the parameters of each profile</param>
        /// <returns></returns>
        public static async Task<Dictionary<ConfigurationTypeEnum, ConfigurationBase>> InitializeAsync(IBarcodeReader barcodeReader,
                                                                                                       IBluetoothManager bluetoothManager,
                                                                                                       IConfigurationServiceLoader configurationServiceLoader,
                                                                                                       IGeneralConfiguration generalConfiguration,
                                                                                                       IMenuOptionsProvider menuOptionsProvider,
                                                                                                       IParametersManager parametersManager,
                                                                                                       IProfileParametersList profileParametersList,
                                                                                                       ITextSource textSource)
        {
            // The collection initializer calls Add for each pair, so a repeated key throws
            // ArgumentException before any entry is initialized, and each key has to match the
            // ConfigurationTypeEnum handed to that entry's constructor. Dependencies are spread
            // selectively: barcodeReader reaches only the Bluetooth devices, continuous barcode
            // delay and barcode timeout entries, bluetoothManager only the Bluetooth entry,
            // textSource and configurationServiceLoader only the language entry, and
            // menuOptionsProvider with profileParametersList only the frequent menus entry. A null
            // barcodeReader or bluetoothManager makes the ConfigurationBluetoothDevices
            // constructor throw ArgumentNullException here.
            _configurationsTypes = new Dictionary<ConfigurationTypeEnum, ConfigurationBase>
            {
                { ConfigurationTypeEnum.ServerChannel, new ConfigurationServerChannel(ConfigurationTypeEnum.ServerChannel, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.Language, new ConfigurationLanguage(ConfigurationTypeEnum.Language, generalConfiguration, configurationServiceLoader, textSource, parametersManager) },
                { ConfigurationTypeEnum.BluetoothDevices, new ConfigurationBluetoothDevices(ConfigurationTypeEnum.BluetoothDevices, barcodeReader, bluetoothManager, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.AsignedServicesOrder, new ConfigurationAssignedServicesOrder(ConfigurationTypeEnum.AsignedServicesOrder, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.AssignIncidentGroupType, new ConfigurationAssignIncidentGroupType(ConfigurationTypeEnum.AssignIncidentGroupType, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.ContinuousBarcodeDelay, new ConfigurationContinuousBarcodeDelay(ConfigurationTypeEnum.ContinuousBarcodeDelay, barcodeReader, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.FrequentMenus, new ConfigurationFrequentMenus(ConfigurationTypeEnum.FrequentMenus, generalConfiguration, menuOptionsProvider, profileParametersList, parametersManager) },
                { ConfigurationTypeEnum.BarcodeReaderType, new ConfigurationBarcodeReaderType(ConfigurationTypeEnum.BarcodeReaderType, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.DownloadUnassignedDeliveries, new ConfigurationDownloadUnassignedDeliveries(ConfigurationTypeEnum.DownloadUnassignedDeliveries, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.DownloadUnassignedPickings, new ConfigurationDownloadUnassignedPickings(ConfigurationTypeEnum.DownloadUnassignedPickings, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlayWarningSound, new ConfigurationPlayWarningSound(ConfigurationTypeEnum.PlayWarningSound, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlayNormalWarningSound, new ConfigurationPlayNormalWarningSound(ConfigurationTypeEnum.PlayNormalWarningSound, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlaySoundPendingDeliveries, new ConfigurationPlaySoundPendingDeliveries(ConfigurationTypeEnum.PlaySoundPendingDeliveries, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlaySoundPendingPickings, new ConfigurationPlaySoundPendingPickings(ConfigurationTypeEnum.PlaySoundPendingPickings, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.DniFieldsSuggest, new ConfigurationDniFieldsSuggest(ConfigurationTypeEnum.DniFieldsSuggest, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.SignerNameFieldsSuggest, new ConfigurationSignerNameFieldsSuggest(ConfigurationTypeEnum.SignerNameFieldsSuggest, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.Vibration, new ConfigurationVibration(ConfigurationTypeEnum.Vibration, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.TasksDueNotification, new ConfigurationTasksDueNotification(ConfigurationTypeEnum.TasksDueNotification, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.DeliveriesDueInterval, new ConfigurationDeliveriesDueInterval(ConfigurationTypeEnum.DeliveriesDueInterval, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PickingsDueInterval, new ConfigurationPickingsDueInterval(ConfigurationTypeEnum.PickingsDueInterval, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.BarcodeTimeout, new ConfigurationBarcodeTimeout(ConfigurationTypeEnum.BarcodeTimeout, barcodeReader, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.VehiclesTimeBetweenStops, new ConfigurationVehiclesTimeBetweenStops(ConfigurationTypeEnum.VehiclesTimeBetweenStops, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.VehiclesStopTime, new ConfigurationVehiclesStopTime(ConfigurationTypeEnum.VehiclesStopTime, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.ListBarcodeType, new ConfigurationListBarcodeType(ConfigurationTypeEnum.ListBarcodeType, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.SelfAssignBarcodeType, new ConfigurationSelfAssignBarcodeType(ConfigurationTypeEnum.SelfAssignBarcodeType, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlannedRouteVehicleType, new ConfigurationPlannedRouteVehicleType(ConfigurationTypeEnum.PlannedRouteVehicleType, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlannedRouteStartTime, new ConfigurationPlannedRouteStartTime(ConfigurationTypeEnum.PlannedRouteStartTime, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlannedRouteTimeByParcel, new ConfigurationPlannedRouteTimeByParcel(ConfigurationTypeEnum.PlannedRouteTimeByParcel, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.PlannedRouteTimeByRouteStop, new ConfigurationPlannedRouteTimeByRouteStop(ConfigurationTypeEnum.PlannedRouteTimeByRouteStop, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.RoutePlanningSpeedFactorSmallTruck, new ConfigurationRoutePlanningSpeedFactorSmallTruck(ConfigurationTypeEnum.RoutePlanningSpeedFactorSmallTruck, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.RoutePlanningSpeedFactorCar, new ConfigurationRoutePlanningSpeedFactorCar(ConfigurationTypeEnum.RoutePlanningSpeedFactorCar, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.RoutePlanningSpeedFactorScooter, new ConfigurationRoutePlanningSpeedFactorScooter(ConfigurationTypeEnum.RoutePlanningSpeedFactorScooter, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.RoutePlanningSpeedFactorFoot, new ConfigurationRoutePlanningSpeedFactorFoot(ConfigurationTypeEnum.RoutePlanningSpeedFactorFoot, generalConfiguration, parametersManager) },
                { ConfigurationTypeEnum.RoutePlanningSpeedFactorBike, new ConfigurationRoutePlanningSpeedFactorBike(ConfigurationTypeEnum.RoutePlanningSpeedFactorBike, generalConfiguration, parametersManager) }
            };

            // Entries are initialized one at a time, each await completing before the next starts,
            // so no two entries initialize concurrently. If one throws, the exception leaves this
            // method, the remaining entries stay uninitialized, and the static field already holds
            // the partly initialized dictionary. Initialization can do real work: the Bluetooth
            // entry asks the Bluetooth manager whether Bluetooth is on and, if so, adds the bonded
            // devices, then builds Options keyed by MAC address. With Bluetooth off, Options holds
            // the single pair of the disabled key and the localized disabled message; with two
            // bonded devices it holds three pairs.
            foreach (KeyValuePair<ConfigurationTypeEnum, ConfigurationBase> configurationType in _configurationsTypes)
                await configurationType.Value.InitializeAsync();

            // The returned object is the same instance stored in the static field, not a copy, so
            // entries the caller adds or removes also show through that field until the next
            // InitializeAsync call replaces it.
            return _configurationsTypes;
        }

        #endregion Public methods
    }
}
