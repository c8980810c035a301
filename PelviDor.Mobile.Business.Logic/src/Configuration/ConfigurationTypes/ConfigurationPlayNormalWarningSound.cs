/*
 * Sets up the PlayNormalWarningSound entry as a writable boolean setting in the Global group,
 * shown as a radio button; InitializeAsync only assigns fixed metadata and completes
 * synchronously.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlayNormalWarningSound : ConfigurationBoolean
    {
        public ConfigurationPlayNormalWarningSound(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) :
            base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.PlayNormalWarningSound;
            // Order 11 sits between PlayWarningSound (10) and PlaySoundPendingDeliveries (12).
            Order = 11;
            Accessibility = ConfigurationAccessibilityEnum.Write;
            ConfigurationKind = ConfigurationKindEnum.RadioButton;
            Description = ConfigurationTypeEnum.PlayNormalWarningSound.GetStringVal();
            // The default is kept as the string "1" in Value, not as a bool.
            Value = "1";
            ConfigurationGroup = ConfigurationGroupEnum.Global;
            return Task.FromResult(true);
        }
    }
}
