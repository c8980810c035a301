/*
 * Defines the planned-route time per parcel as a numeric setting from 5 to 120 with default "20".
 * On loading from the configuration file, OnLoadConfigFromFile rejects text that is not an integer
 * or is out of range, resets and saves the default, then hands the value to the base loader.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlannedRouteTimeByParcel : ConfigurationNumeric
    {
        /// <summary>
        /// Used both as the initial Value and as the replacement for a rejected file value.
        /// </summary>
        private const string DEFAULTVALUE = "20";
        public ConfigurationPlannedRouteTimeByParcel(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        ///     Initializes this instance
        /// </summary>
        public override Task InitializeAsync()
        {
            //Configuration type
            ConfigurationType = ConfigurationTypeEnum.PlannedRouteTimeByParcel;

            //Order
            Order = 3;

            //Accessibility
            Accessibility = ConfigurationAccessibilityEnum.AllWorkers;

            //ConfigurationKind
            ConfigurationKind = ConfigurationKindEnum.TimeNeeded;

            //Description
            Description = ConfigurationTypeEnum.PlannedRouteTimeByParcel.GetStringVal();

            //MaxValue
            MaxValue = 120;

            //MinValue
            MinValue = 5;

            //Value
            Value = DEFAULTVALUE;

            //ConfigurationGroup
            ConfigurationGroup = ConfigurationGroupEnum.PlannedRoutes;

            return Task.FromResult(true);
        }

        public override async Task OnLoadConfigFromFile(string value)
        {
            // The || short-circuits, so Convert.ToInt32 runs only after TryParse succeeds; bounds
            // are inclusive, so "5" and "120" pass while "150" or "abc" become "20".
            if (!int.TryParse(value, out int result) || (Convert.ToInt32(value) > MaxValue) || (Convert.ToInt32(value) < MinValue))
            {
                value = DEFAULTVALUE;
                // Set before saving so the stored configuration holds the default instead of the
                // rejected text.
                Value = value;
                await GeneralConfiguration.SaveConfigurationsAsync(new System.Collections.Generic.List<ConfigurationBase>() { this });
            }
            await base.OnLoadConfigFromFile(value);
        }
    }
}
