using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using JalvaNex.Plugins.Storage;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    /// <summary>
    /// Class to manage the suggestion of the name the App suggests 
    /// when the Signer name field is selected
    /// </summary>
    public class ConfigurationSignerNameFieldsSuggest : ConfigurationBoolean
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes.ConfigurationSignerNameFieldsSuggest"/> class.
        /// </summary>
        /// <param name="configType">Configuration t.</param>
        /// <param name="generalConfiguration">General configuration.</param>
        /// <param name="parametersManager">Parameters manager.</param>
        public ConfigurationSignerNameFieldsSuggest(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override Task InitializeAsync()
        {
            // This is a Boolean setting visible to every user, grouped under Setup. Its order of
            // 15 places it just before Vibration (16) and TasksDueNotification (17).
            ConfigurationType = ConfigurationTypeEnum.SignerNameFieldsSuggest;
            Order = 15;
            Accessibility = ConfigurationAccessibilityEnum.Everyone;
            ConfigurationKind = ConfigurationKindEnum.Boolean;
            Description = ConfigurationTypeEnum.SignerNameFieldsSuggest.GetStringVal();
            // Value is stored as a string even for a Boolean setting, so code that reads it must
            // compare against this same string form.
            Value = "0";
            ConfigurationGroup = ConfigurationGroupEnum.Setup;

            return Task.FromResult(true);
        }
    }
}
