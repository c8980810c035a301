/*
 * Defines the numeric setting for the tasks-due notification interval, limited to drivers and
 * placed in the Personal group. InitializeAsync sets a range of 5 to 60 but stores int.MinValue as
 * a marker meaning that no value has been chosen yet. SetConfigOnUserLoginAsync later replaces
 * that marker with the TasksDueNotification parameter, raising anything below 5 to 5.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    /// <summary>
    /// Class to manage the Tasks Due Notification Interval
    /// </summary>
    public class ConfigurationTasksDueNotification : ConfigurationNumeric
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes.ConfigurationTasksDueNotification"/> class.
        /// </summary>
        /// <param name="configType">Configuration t.</param>
        /// <param name="generalConfiguration">General configuration.</param>
        /// <param name="parametersManager">Parameters manager.</param>
        public ConfigurationTasksDueNotification(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.TasksDueNotification;
            Order = 17;
            Accessibility = ConfigurationAccessibilityEnum.OnlyDriver;
            ConfigurationKind = ConfigurationKindEnum.NumbersWithConstraint;
            Description = ConfigurationTypeEnum.TasksDueNotification.GetStringVal();
            MaxValue = 60;
            MinValue = 5;
            // int.MinValue as text is a sentinel that SetConfigOnUserLoginAsync compares against,
            // so it must stay the same string that is checked there.
            Value = int.MinValue.ToString();
            ConfigurationGroup = ConfigurationGroupEnum.Personal;
            return Task.FromResult(true);
        }

        public override async Task SetConfigOnUserLoginAsync()
        {
            // Only the sentinel is replaced, so a value that has already been chosen is kept
            // across later logins.
            if(Value == int.MinValue.ToString())
            {
                double currentMinValue = await ParametersManager.GetTypedValueAsync<double>(ParametersEnum.TasksDueNotification, 0);
                // Clamps from below only: a parameter of 3 or 0 gives "5", while 10 gives "10".
                Value = currentMinValue >= 5 ? currentMinValue.ToString() : "5";
            }
        }
    }
}
