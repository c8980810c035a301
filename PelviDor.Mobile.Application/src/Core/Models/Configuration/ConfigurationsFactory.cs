/*
 * Builds grouped, bindable configuration models from configuration entries. Entries are grouped by
 * ConfigurationGroup, the groups are ordered by the key's GetIntValue result, and each entry is
 * instantiated through a lookup table keyed by ConfigurationKind, then asked to load its
 * properties asynchronously. Each group becomes one expanded GroupItem holding its models in
 * source order. Any failure is logged and rethrown to the caller.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    public static class ConfigurationsFactory
    {
        /// <summary>
        /// Maps each configuration kind to the concrete model type to instantiate; a kind missing
        /// here makes the lookup in CreateConfigurations throw KeyNotFoundException, so a new kind
        /// needs an entry. Every listed type needs a public parameterless constructor for
        /// Activator.CreateInstance.
        /// </summary>
        private static readonly Dictionary<ConfigurationKindEnum, Type> _configurationTypes = new Dictionary<ConfigurationKindEnum, Type>{
                { ConfigurationKindEnum.Numeric, typeof(ConfigurationNumericModel) },
                { ConfigurationKindEnum.AlphaNumeric, typeof(ConfigurationAlphaNumericModel) },
                { ConfigurationKindEnum.Date, typeof(ConfigurationDateModel) },
                { ConfigurationKindEnum.Boolean, typeof(ConfigurationBooleanModel) },
                { ConfigurationKindEnum.List, typeof(ConfigurationListModel) },
                { ConfigurationKindEnum.ContinuousBarcodeReader, typeof(ConfigurationNumericContinuousBarcodeDelayModel) },
                { ConfigurationKindEnum.FrequentsMenusConfigurator, typeof(ConfigurationListFrequentMenusModel) },
                { ConfigurationKindEnum.BluetoothDevicesList, typeof(ConfigurationListBluetoothDevicesModel)},
                { ConfigurationKindEnum.CollapseRangeHours, typeof(ConfigurationNumericDueIntervalModel) },
                {ConfigurationKindEnum.BarcodeReadingTimeout, typeof(ConfigurationNumericBarcodeTimeout)},
                {ConfigurationKindEnum.VehiclesTimeBetweenStops, typeof(ConfigurationNumericVehiclesTimeBetweenStops)},
                {ConfigurationKindEnum.VehicleStopTime, typeof(ConfigurationNumericVehiclesStopTime)},
                {ConfigurationKindEnum.PlannedRouteTimeByParcel, typeof(ConfigurationNumericPlannedRouteTimeByParcel) },
                {ConfigurationKindEnum.PlannedRouteTimeByRouteStop, typeof(ConfigurationNumericPlannedRouteTimeByRouteStop) },
                {ConfigurationKindEnum.PlannedRouteStartTime,typeof(ConfigurationNumericPlannedRouteStartTime) },
                {ConfigurationKindEnum.RoutePlanningSpeedFactorSmallTruck, typeof(ConfigurationNumericRoutePlanningSpeedFactorSmallTruck) },
                {ConfigurationKindEnum.RoutePlanningSpeedFactorCar, typeof(ConfigurationNumericRoutePlanningSpeedFactorCar) },
                {ConfigurationKindEnum.RoutePlanningSpeedFactorFoot, typeof(ConfigurationNumericRoutePlanningSpeedFactorFoot) },
                { ConfigurationKindEnum.RoutePlanningSpeedFactorScooter, typeof(ConfigurationNumericRoutePlanningSpeedFactorScooter) },
                {ConfigurationKindEnum.RoutePlanningSpeedFactorBike, typeof(ConfigurationNumericRoutePlanningSpeedFactorBike) },
            };

        /// <summary>
        /// configurations must not be null; an empty sequence yields an empty list.
        /// </summary>
        public static async Task<List<GroupItem<ConfigurationModel>>> CreateConfigurations(IEnumerable<ConfigurationBase> configurations, bool showServerChannelConfiguration = false)
        {
            try
            {
                var configurationGroups = new List<GroupItem<ConfigurationModel>>();

                // Position of the group in the result, passed to each GroupItem; with three groups
                // they get 0, 1 and 2 in sort order.
                var index = 0;
                // Display order follows the GetIntValue result of the group key rather than the
                // order entries arrive in; within a group, entries keep their original order
                // because GroupBy preserves it.
                foreach (var groupConf in configurations.GroupBy(c => c.ConfigurationGroup).OrderBy(a => a.Key.GetIntValue()))
                {
                    var configurationsList = new List<ConfigurationModel>();

                    foreach (var g in groupConf)
                    {
                        // Needs a table entry for g.ConfigurationKind, and the created object must
                        // derive from ConfigurationModel or the cast throws InvalidCastException.
                        var configuration = (ConfigurationModel)Activator.CreateInstance(_configurationTypes[g.ConfigurationKind]);

                        // Awaited per entry, so properties load one after another rather than in
                        // parallel.
                        await configuration.LoadProperties(g);
                        configurationsList.Add(configuration);
                   }

                    // The title is hidden only for the NotSet group; every group starts expanded.
                    GroupItem<ConfigurationModel> groupConfItem = new GroupItem<ConfigurationModel>(groupConf.Key.ToString(), groupConf.Key.GetStringVal(), configurationsList, index, "")
                        {
                            IsTitleVisible = (groupConf.Key != ConfigurationGroupEnum.NotSet),
                            IsExpanded = true,
                            IsInitiallyExpanded = true
                        };
                    configurationGroups.Add(groupConfItem);

                    index++;
                }

                return configurationGroups;
            }
            catch (Exception e)
            {
                // Logs before rethrowing; throw without an argument keeps the original stack trace
                // for the caller.
                await LoggingManager.Instance.ErrorAsync(e);
                throw;
            }
        }
    }
}
