/*
 * Sets up the PlaySoundPendingDeliveries entry as a writable boolean setting with a radio button
 * in the Global group; InitializeAsync just assigns constant metadata and returns a completed
 * task.
 */
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlaySoundPendingDeliveries : ConfigurationBoolean
    {
        public ConfigurationPlaySoundPendingDeliveries(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) :
            base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.PlaySoundPendingDeliveries;
            // Order 12 follows PlayNormalWarningSound (11) and comes before
            // PlaySoundPendingPickings (13).
            Order = 12;
            Accessibility = ConfigurationAccessibilityEnum.Write;
            ConfigurationKind = ConfigurationKindEnum.RadioButton;
            Description = ConfigurationTypeEnum.PlaySoundPendingDeliveries.GetStringVal();
            // The default goes into the string Value as "1" rather than as a bool.
            Value = "1";
            ConfigurationGroup = ConfigurationGroupEnum.Global;
            return Task.FromResult(true);
        }
    }
}
