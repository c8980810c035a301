/*
 * Sets up the PlaySoundPendingPickings entry as a writable boolean setting in the Global group,
 * shown as a radio button; InitializeAsync assigns constant metadata only and finishes
 * synchronously.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlaySoundPendingPickings : ConfigurationBoolean
    {
        public ConfigurationPlaySoundPendingPickings(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) :
            base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.PlaySoundPendingPickings;
            // Order 13 is the highest of the four sound settings (10 to 13), so it follows
            // PlaySoundPendingDeliveries.
            Order = 13;
            Accessibility = ConfigurationAccessibilityEnum.Write;
            ConfigurationKind = ConfigurationKindEnum.RadioButton;
            Description = ConfigurationTypeEnum.PlaySoundPendingPickings.GetStringVal();
            // Like the other sound settings, the default is the string "1" kept in Value.
            Value = "1";
            ConfigurationGroup = ConfigurationGroupEnum.Global;
            return Task.FromResult(true);
        }
    }
}
