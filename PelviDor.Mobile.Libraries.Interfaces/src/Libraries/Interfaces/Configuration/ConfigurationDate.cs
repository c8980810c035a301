/*
 * Adds a date range to a ConfigurationBase setting and keeps that range when the setting is
 * cloned. LoadCloneValues first copies the base values through the base override, then copies
 * MinDate and MaxDate.
 */
using System;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    /// <summary>
    /// A date setting kept as text in Value, between MinDate and MaxDate.
    /// </summary>
    public abstract class ConfigurationDate : ConfigurationBase
    {
        protected ConfigurationDate(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        public DateTime MinDate { get; set; }

        public DateTime MaxDate { get; set; }

        protected override void LoadCloneValues(ConfigurationBase configuration, ConfigurationBase configurationClone)
        {
            base.LoadCloneValues(configuration, configurationClone);
            // A clone of another type gets only the base values. A bound that was never set stays
            // at DateTime.MinValue, the default of DateTime.
            if (configuration is ConfigurationDate source && configurationClone is ConfigurationDate clone)
            {
                clone.MinDate = source.MinDate;
                clone.MaxDate = source.MaxDate;
            }
        }
    }
}
