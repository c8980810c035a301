/*
 * Defines the driver-only numeric setting for vehicle stop time in the Driving group, with a
 * default of 30 inside a range of 15 to 120.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    /// <summary>
    /// Uses the vehicle-specific whole-number constraint kind, while
    /// ConfigurationVehiclesTimeBetweenStops uses the decimal variant.
    /// </summary>
    public class ConfigurationVehiclesStopTime : ConfigurationNumeric
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes.ConfigurationVehiclesStopTime"/> class.
        /// </summary>
        /// <param name="configType">Config type.</param>
        /// <param name="generalConfiguration">General configuration.</param>
        /// <param name="parametersManager">Parameters manager.</param>
        public ConfigurationVehiclesStopTime(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.VehiclesStopTime;
            // Order 2 comes after ConfigurationVehiclesTimeBetweenStops, which sets Order 1 in the
            // same Driving group.
            Order = 2;
            Accessibility = ConfigurationAccessibilityEnum.OnlyDriver;
            ConfigurationKind = ConfigurationKindEnum.NumbersWithConstraintForVehicles;
            Description = ConfigurationTypeEnum.VehiclesStopTime.GetStringVal();
            MaxValue = 120;
            // The default "30" set below lies inside the 15 to 120 range set here, so the initial
            // value already meets the constraint.
            MinValue = 15;
            Value = "30";
            ConfigurationGroup = ConfigurationGroupEnum.Driving;
            return Task.FromResult(true);
        }
    }
}
