/*
 * Builds a radio-button configuration entry for how assigned incidents are grouped, with three
 * choices whose labels come from the localized text binder. InitializeAsync first fills
 * AssignIncidentGroupByList and then turns it into the Options dictionary keyed by enum name, so
 * the list must be loaded before Options is built. The default Value uses the same enum-name form
 * so that it matches one of those keys.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
	public class ConfigurationAssignIncidentGroupType : ConfigurationList
	{
		#region Properties

		/// <summary>
		/// Resolved from the IoC container on every access rather than cached, so each label lookup
		/// below triggers its own resolve.
		/// </summary>
		protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

		public ObservableCollection<AssignIncidentGroupInfo> AssignIncidentGroupByList { get; private set; }

		#endregion

		public ConfigurationAssignIncidentGroupType(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
		{
		}

		public override Task InitializeAsync()
		{
			// Must run first, because the Options line reads AssignIncidentGroupByList, which
			// stays null until this call fills it.
			LoadAssignIncidentGroupByList();
			ConfigurationType = ConfigurationTypeEnum.AssignIncidentGroupType;
			Order = 4;
			Accessibility = Entities.Configuration.ConfigurationAccessibilityEnum.Editable;
			ConfigurationKind = Entities.Configuration.ConfigurationKindEnum.RadioButtonList;

			Description = ExtensionMethods.GetStringVal(ConfigurationTypeEnum.AssignIncidentGroupType);
			// Keys are enum member names; for example AssignIncidentGroupByDate gives the key
			// "AssignIncidentGroupByDate". ToDictionary throws on a repeated Id, which the three
			// distinct members avoid.
			Options = AssignIncidentGroupByList.ToDictionary(k => k.Id.ToString(), v => v.Description);
			Value = AssignIncidentGroupTypeEnum.AssignIncidentGroupByDate.ToString();
			ConfigurationGroup = Entities.Configuration.ConfigurationGroupEnum.DeliveryGroup;
			return Task.FromResult(true);
		}

        /// <summary>
        /// Replaces the collection on every call, and the order in which items are added sets the
        /// order of the options.
        /// </summary>
        private void LoadAssignIncidentGroupByList()
		{
			var assignIncidentGroupInfoList = new List<AssignIncidentGroupInfo>();
			var groupByDate = new AssignIncidentGroupInfo
			{
				Id = AssignIncidentGroupTypeEnum.AssignIncidentGroupByDate,
				Description = TextSource.GetText("Label_Item_Configuration_IncidenceGroupByDate")
			};
			assignIncidentGroupInfoList.Add(groupByDate);
			var groupByAll = new AssignIncidentGroupInfo
			{
				Id = AssignIncidentGroupTypeEnum.CommonGroupByAll,
				Description = TextSource.GetText("Label_Item_Configuration_IncidenceGroupByAll")
			};
			assignIncidentGroupInfoList.Add(groupByAll);
			var noGroupBy = new AssignIncidentGroupInfo
			{
				Id = AssignIncidentGroupTypeEnum.AssignIncidentNoGroupBy,
				Description = TextSource.GetText("Label_Item_Configuration_IncidenceNoGroupBy")
			};
			assignIncidentGroupInfoList.Add(noGroupBy);

			AssignIncidentGroupByList = new ObservableCollection<AssignIncidentGroupInfo>(assignIncidentGroupInfoList);
		}
	}
}
