/*
 * Sets up an editable numeric range entry in the delivery group, bounded from 5 to 60. Its value
 * starts as a sentinel and is replaced at login with a value read from the parameters manager.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
	public class ConfigurationDeliveriesDueInterval : ConfigurationNumeric
	{
		#region Constructors
	   public ConfigurationDeliveriesDueInterval(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
		{
		}
		#endregion

		#region Interface Methods

	    public override Task InitializeAsync()
        {
			ConfigurationType = ConfigurationTypeEnum.DeliveriesDueInterval;
			Order = 19;
			Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.Editable;
			ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.Range;
			Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.DeliveriesDueInterval);
			MaxValue = 60;
			MinValue = 5;
			// The sentinel "-2147483648" marks the value as not yet set, and
			// SetConfigOnUserLoginAsync checks for it.
			Value = int.MinValue.ToString();
			ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.DeliveryGroup;
	        
			return Task.FromResult(true);
		}

		public override async Task SetConfigOnUserLoginAsync()
		{
			// Any value other than the sentinel is kept, and only the sentinel triggers the
			// parameter lookup.
			if (Value == int.MinValue.ToString())
            {
                // 30.0 is passed as the default for DeliveriesDuePollingInterval. A result of 30.0
                // becomes "30" after ToString.
                var defaultValue = await ParametersManager.GetTypedValueAsync(ParametersEnum.DeliveriesDuePollingInterval, 30.0);
				Value = defaultValue.ToString();
            }
		}
		#endregion
	}
}
