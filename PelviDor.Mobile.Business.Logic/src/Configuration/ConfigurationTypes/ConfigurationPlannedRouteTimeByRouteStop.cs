/*
 * Defines the planned-route time per route stop as a decimal numeric setting from 0.5 to 10 with
 * default "2". OnLoadConfigFromFile keeps a file value only if it parses as a decimal within those
 * bounds; otherwise it puts the default in Value, saves this configuration and passes the default
 * to the base loader.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlannedRouteTimeByRouteStop : ConfigurationNumeric
    {
        private const string DEFAULTVALUE = "2";
        public ConfigurationPlannedRouteTimeByRouteStop(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        ///     Initializes this instance
        /// </summary>
        public override Task InitializeAsync()
        {
            //Configuration type
            ConfigurationType = ConfigurationTypeEnum.PlannedRouteTimeByRouteStop;

            //Order
            Order = 2;

            //Accessibility
            Accessibility = ConfigurationAccessibilityEnum.AllWorkers;

            //ConfigurationKind
            ConfigurationKind = ConfigurationKindEnum.Speed;

            //Description
            Description = ConfigurationTypeEnum.PlannedRouteTimeByRouteStop.GetStringVal();

            //MaxValue
            MaxValue = 10;

            //MinValue
            MinValue = Convert.ToDecimal(0.5);

            //Value
            Value = DEFAULTVALUE;

            //ConfigurationGroup
            ConfigurationGroup = ConfigurationGroupEnum.PlannedRoutes;

            return Task.FromResult(true);
        }

        public override async Task OnLoadConfigFromFile(string value)
        {
            // Parsing as decimal admits fractions; bounds are inclusive, so "0.5" and "10" pass
            // while "0.25" or "12" fall back to "2", and Convert.ToDecimal runs only after
            // TryParse succeeds.
            if (!decimal.TryParse(value, out decimal result) || (Convert.ToDecimal(value) > MaxValue) || (Convert.ToDecimal(value) < MinValue))
            {
                value = DEFAULTVALUE;
                Value = value;
                // Saves this single configuration, which already carries the default Value.
                await GeneralConfiguration.SaveConfigurationsAsync(new[] { this });
            }
            await base.OnLoadConfigFromFile(value);
        }
    }
}
