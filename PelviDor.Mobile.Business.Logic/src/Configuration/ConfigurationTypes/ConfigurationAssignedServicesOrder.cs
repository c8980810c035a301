/*
 * Offers a radio-button choice of how assigned services are ordered, with one option for each
 * entry of the enum key dictionary. The option list is built lazily on the first read of
 * AvailableAssignedServicesOrders and cached in its backing field. InitializeAsync turns that list
 * into Options keyed by enum name and sets a default Value in the same form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
	public class ConfigurationAssignedServicesOrder : ConfigurationList
	{
		#region Attributes & Properties

		/// <summary>
		/// Null until the property is first read; after that, the same list is returned on every
		/// read.
		/// </summary>
		private List<AssignedServicesOrder> _availableAssignedServicesOrders;

		#endregion

		#region Properties

		protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

		public List<AssignedServicesOrder> AvailableAssignedServicesOrders
		{
			get
			{
				if (_availableAssignedServicesOrders != null)
					return _availableAssignedServicesOrders;

				// Each entry's value serves as a text key for TextSource, and its key is cast back
				// to AssignedServicesOrderEnum.
				var assignedServicesOrderInfo = ExtensionMethods.GetEnumKeyDictionary(AssignedServicesOrderEnum.None)
					.ToDictionary(kvp => (AssignedServicesOrderEnum) kvp.Key, kvp => kvp.Value);
				_availableAssignedServicesOrders = new List<AssignedServicesOrder>();
				foreach (var assignedServicesOrder in assignedServicesOrderInfo)
				{
					// Going through the property returns the field that was just assigned above,
					// so no second build starts.
					AvailableAssignedServicesOrders.Add(new AssignedServicesOrder
					{
						OrderType = assignedServicesOrder.Key,
						Description = TextSource.GetText(assignedServicesOrder.Value)
					});
				}

				// Descriptions stay in whatever language was active at first access, because the
				// list is never rebuilt.
				return _availableAssignedServicesOrders;
			}
		}

		#endregion

		public ConfigurationAssignedServicesOrder(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
			: base(configType, generalConfiguration, parametersManager)
		{
		}

		public override Task InitializeAsync()
		{
			ConfigurationType = ConfigurationTypeEnum.AssignedServicesOrder;
			Order = 3;
			Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.Editable;
			ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.RadioButtonList;

			Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.AssignedServicesOrder);
			Options = AvailableAssignedServicesOrders.ToDictionary(d => d.OrderType.ToString(), d => d.Description);
			Value = AssignedServicesOrderEnum.StampingHourAdv.ToString();
			ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.DeliveryGroup;

			return Task.FromResult(true);
		}
	}
}
