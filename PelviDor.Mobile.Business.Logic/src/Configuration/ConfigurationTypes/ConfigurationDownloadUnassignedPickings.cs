/*
 * Mirrors the unassigned deliveries entry, but for pickings. It is a read-only checkbox in the
 * delivery group that defaults to "1", with fixed metadata set in InitializeAsync and no login
 * hook.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
	public class ConfigurationDownloadUnassignedPickings : ConfigurationBoolean
    {
		#region Constructors
		public ConfigurationDownloadUnassignedPickings(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            :base(configType, generalConfiguration, parametersManager)
		{
		}
		#endregion
		#region Interface Methods

	    public override Task InitializeAsync()
	    {
			ConfigurationType = ConfigurationTypeEnum.DownloadUnassignedPickings;
			// Order 8 is one below the 9 of the unassigned deliveries entry.
			Order = 8;
			Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.ReadOnly;
			ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.CheckBox;
			Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.DownloadUnassignedPickings);
			// The value is kept as the string "1", the same text form the other checkbox entries
			// use, such as "0" for DniFieldsSuggest.
			Value = "1";
			ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.DeliveryGroup;

			return Task.FromResult(true);
		}
		#endregion
	}
}
