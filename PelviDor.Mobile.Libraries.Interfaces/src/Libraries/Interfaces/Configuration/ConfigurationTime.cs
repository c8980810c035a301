/*
 * Adds a time range to a ConfigurationBase setting and copies it into clones after the base has
 * copied its own values.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    /// <summary>
    /// A time of day setting kept as "HH:mm" text in Value, between MinTime and MaxTime.
    /// </summary>
    public abstract class ConfigurationTime : ConfigurationBase
    {
        protected ConfigurationTime(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// An unset bound is TimeSpan.Zero, which is midnight, so a range that was never set runs
        /// from 00:00 to 00:00.
        /// </summary>
        public TimeSpan MinTime { get; set; }

        public TimeSpan MaxTime { get; set; }

        protected override void LoadCloneValues(ConfigurationBase configuration, ConfigurationBase configurationClone)
        {
            base.LoadCloneValues(configuration, configurationClone);
            if (configuration is ConfigurationTime source && configurationClone is ConfigurationTime clone)
            {
                clone.MinTime = source.MinTime;
                clone.MaxTime = source.MaxTime;
            }
        }
    }
}
