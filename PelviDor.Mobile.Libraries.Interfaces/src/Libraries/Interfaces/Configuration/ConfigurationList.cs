using System.Collections.Generic;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Libraries.Interfaces.Configuration
{
    /// <summary>
    /// A setting chosen from a list: Options maps each stored key to the text shown for it, and
    /// Value holds the chosen key.
    /// </summary>
    public abstract class ConfigurationList : ConfigurationBase
    {
        protected ConfigurationList(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration,
            IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        public Dictionary<string, string> Options { get; set; }

        protected override void LoadCloneValues(ConfigurationBase configuration, ConfigurationBase configurationClone)
        {
            base.LoadCloneValues(configuration, configurationClone);
            var options = (configuration as ConfigurationList)?.Options;
            ((ConfigurationList)configurationClone).Options = options == null ? null : new Dictionary<string, string>(options);
        }
    }
}
