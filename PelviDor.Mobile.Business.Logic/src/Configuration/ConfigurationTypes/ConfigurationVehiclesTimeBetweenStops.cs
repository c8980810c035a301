/*
 * Defines the driver-only setting for the time between vehicle stops in the Driving group. Unlike
 * the stop-time setting, it allows fractional values, with a range of 0.5 to 6 and a default of 3.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationVehiclesTimeBetweenStops : ConfigurationNumeric
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes.ConfigurationVehiclesTimeBetweenStops"/> class.
        /// </summary>
        /// <param name="configType">Config type.</param>
        /// <param name="generalConfiguration">General configuration.</param>
        /// <param name="parametersManager">Parameters manager.</param>
        public ConfigurationVehiclesTimeBetweenStops(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.VehiclesTimeBetweenStops;
            Order = 1;
            Accessibility = ConfigurationAccessibilityEnum.OnlyDriver;
            // The decimal constraint kind fits the fractional lower bound of 0.5 set below.
            ConfigurationKind = ConfigurationKindEnum.DecimalNumbersWithConstraintForVehicles;
            Description = ConfigurationTypeEnum.VehiclesTimeBetweenStops.GetStringVal();
            MaxValue = 6;
            // 0.5 is a double literal, so it is cast to decimal; the result is exactly 0.5.
            MinValue = (decimal)0.5;
            // The default "3" is stored as text and lies inside the 0.5 to 6 range.
            Value = "3";
            ConfigurationGroup = ConfigurationGroupEnum.Driving;
            return Task.FromResult(true);
        }
    }
}
