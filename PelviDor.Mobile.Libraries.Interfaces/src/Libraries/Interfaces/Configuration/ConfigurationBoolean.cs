using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    /// <summary>
    /// A setting shown as a check box; its Value is "1" when checked and "0" when not.
    /// </summary>
    public abstract class ConfigurationBoolean : ConfigurationBase
    {
        protected ConfigurationBoolean(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// True only when Value is "1".
        /// </summary>
        public bool GetValue()
        {
            return Value == "1";
        }
    }
}
