/*
 * Adds length limits and a multi-line flag to a ConfigurationBase setting and carries them into a
 * clone. LoadCloneValues lets the base copy its own values first, then copies MinLength, MaxLength
 * and MultiLine across.
 */
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    /// <summary>
    /// A text setting of MinLength to MaxLength characters, on one line or on several.
    /// </summary>
    public abstract class ConfigurationAlphaNumeric : ConfigurationBase
    {
        protected ConfigurationAlphaNumeric(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        public int MinLength { get; set; }

        public int MaxLength { get; set; }

        public bool MultiLine { get; set; }

        protected override void LoadCloneValues(ConfigurationBase configuration, ConfigurationBase configurationClone)
        {
            base.LoadCloneValues(configuration, configurationClone);
            // If either object is not a ConfigurationAlphaNumeric, none of the three values is
            // copied and the clone keeps whatever it had.
            if (configuration is ConfigurationAlphaNumeric source && configurationClone is ConfigurationAlphaNumeric clone)
            {
                clone.MinLength = source.MinLength;
                clone.MaxLength = source.MaxLength;
                clone.MultiLine = source.MultiLine;
            }
        }
    }
}
