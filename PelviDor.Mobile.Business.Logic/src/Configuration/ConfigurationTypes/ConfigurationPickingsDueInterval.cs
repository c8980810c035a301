/*
 * Defines the pickings-due interval as a numeric setting bounded 5 to 60 in the ground delivery
 * group. Initialization leaves a placeholder value, which SetConfigOnUserLoginAsync later replaces
 * with the PickingsDueBaseMinutes parameter.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPickingsDueInterval : ConfigurationNumeric
    {
        public ConfigurationPickingsDueInterval(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes the config
        /// </summary>
        public override Task InitializeAsync()
        {
            //Configuration type
            ConfigurationType = ConfigurationTypeEnum.PickingsDueInterval;

            //Order
            Order = 18;

            //Accessibility
            Accessibility = ConfigurationAccessibilityEnum.AllWorkers;

            //ConfigurationKind
            ConfigurationKind = ConfigurationKindEnum.Numeric;

            //Description
            Description = ConfigurationTypeEnum.PickingsDueInterval.GetStringVal();

            //MaxValue
            MaxValue = 60;

            //MinValue
            MinValue = 5;

            //Value
            Value = int.MinValue.ToString();

            //ConfigurationGroup
            ConfigurationGroup = ConfigurationGroupEnum.GroundDelivery;

            return Task.FromResult(true);
        }

        public override async Task SetConfigOnUserLoginAsync()
        {
            // int.MinValue, written by InitializeAsync, is outside the 5–60 range and marks an
            // interval not yet set; any other value, such as one already loaded, is kept as it is.
            if (Value == int.MinValue.ToString())
            {
                // 30 is the default handed to the typed parameter lookup; a parameter of 45, for
                // example, ends up as the string "45".
                double maxMinutes = await ParametersManager.GetTypedValueAsync<double>(ParametersEnum.PickingsDueBaseMinutes, 30);
                Value = maxMinutes.ToString();
            }
        }
    }
}
