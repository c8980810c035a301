/*
 * Declares a read-only checkbox entry in the delivery group for DniFieldsSuggest, which starts
 * with the value "0".
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
	public class ConfigurationDniFieldsSuggest : ConfigurationBoolean
    {
		#region Constructors
		public ConfigurationDniFieldsSuggest(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager) 
		{ 
		}
		#endregion

		#region Interface Methods
		/// <summary>
		/// No login hook is overridden here, so nothing in this class changes the value after
		/// setup.
		/// </summary>
		public override Task InitializeAsync()
		{
			ConfigurationType = ConfigurationTypeEnum.DniFieldsSuggest;
			Order = 14;
			Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.ReadOnly;
			ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.CheckBox;
			Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.DniFieldsSuggest);
			// The value is stored as text: "0" here, while the download-unassigned entries use
			// "1".
			Value = "0";
			ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.DeliveryGroup;
			return Task.FromResult(true);
		}
		#endregion
    }
}
