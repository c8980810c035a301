/*
 * Adds bounds and a decimal count to a ConfigurationBase setting and carries them into clones. The
 * base values are copied first through base.LoadCloneValues, then MinValue, MaxValue and
 * DecimalPlaces.
 */
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    /// <summary>
    /// A number setting kept as text in Value, between MinValue and MaxValue and shown with
    /// DecimalPlaces decimals.
    /// </summary>
    public abstract class ConfigurationNumeric : ConfigurationBase
    {
        protected ConfigurationNumeric(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// The bounds are decimal, so a bound such as 0.1 is held exactly, which a double cannot
        /// do. An unset bound is 0, so the range is 0 to 0 until both bounds are set.
        /// </summary>
        public decimal MinValue { get; set; }

        public decimal MaxValue { get; set; }

        public int DecimalPlaces { get; set; }

        protected override void LoadCloneValues(ConfigurationBase configuration, ConfigurationBase configurationClone)
        {
            base.LoadCloneValues(configuration, configurationClone);
            if (configuration is ConfigurationNumeric source && configurationClone is ConfigurationNumeric clone)
            {
                clone.MinValue = source.MinValue;
                clone.MaxValue = source.MaxValue;
                clone.DecimalPlaces = source.DecimalPlaces;
            }
        }
    }
}
