/*
 * Declares a read-only checkbox entry in the delivery group for downloading unassigned deliveries,
 * with the string "1" as its default. Its only logic is InitializeAsync, which sets fixed metadata
 * and returns a completed task.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationDownloadUnassignedDeliveries : ConfigurationBoolean
    {
		#region Constructors
		public ConfigurationDownloadUnassignedDeliveries(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
		    :base(configType, generalConfiguration, parametersManager)
		{
		}
		#endregion
		#region Interface Methods

	    public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.DownloadUnassignedDeliveries;
            // Order 9 is one above the 8 of the unassigned pickings entry, and each entry shown
            // here uses a distinct Order.
            Order = 9;
            Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.ReadOnly;
            ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.CheckBox;
            Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.DownloadUnassignedDeliveries);
            Value = "1";
            ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.DeliveryGroup;

            // Task.FromResult(true) returns an already completed task, so callers that await it
            // continue without waiting.
            return Task.FromResult(true);
        }
		#endregion
	}
}
