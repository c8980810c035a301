/*
 * Sets up the PlayWarningSound entry as a writable boolean setting in the Global group, shown as a
 * radio button; InitializeAsync only assigns fixed metadata and returns an already completed task.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlayWarningSound : ConfigurationBoolean
    {
        public ConfigurationPlayWarningSound(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) : 
            base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.PlayWarningSound;
            // Order 10 is the lowest of the four sound settings, which run from 10 to 13.
            Order = 10;
            Accessibility = ConfigurationAccessibilityEnum.Write;
            ConfigurationKind = ConfigurationKindEnum.RadioButton;
            Description = ConfigurationTypeEnum.PlayWarningSound.GetStringVal();
            // The default is the string "1", stored in Value rather than as a bool.
            Value = "1";
            ConfigurationGroup = ConfigurationGroupEnum.Global;
            return Task.FromResult(true);
        }
    }
}
