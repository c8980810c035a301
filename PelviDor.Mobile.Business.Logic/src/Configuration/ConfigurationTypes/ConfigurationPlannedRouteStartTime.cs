/*
 * Defines the planned route start time as a time-kind setting in the planned routes group, with
 * Order 1 and a default Value of "08:00", a 24-hour hours:minutes string. InitializeAsync only
 * assigns this fixed metadata; nothing here reads parameters or checks the stored time.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlannedRouteStartTime : ConfigurationTime
    {
        public ConfigurationPlannedRouteStartTime(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager) : base(configType, generalConfiguration, parametersManager)
        {
        }

        public ObservableCollection<PlannedRouteVehicleTypeInfo> PlannedRouteVehicleTypesList { get; private set; }


        /// <summary>
        ///     Initializes this instance
        /// </summary>
        public override Task InitializeAsync()
        {
            //Configuration type
            ConfigurationType = ConfigurationTypeEnum.PlannedRouteStartTime;

            //Order
            Order = 1;

            //Accessibility
            Accessibility = ConfigurationAccessibilityEnum.AllWorkers;

            //ConfigurationKind
            ConfigurationKind = ConfigurationKindEnum.Time;

            //Description
            Description = ConfigurationTypeEnum.PlannedRouteStartTime.GetStringVal();

            //Value
            Value = "08:00";

            //ConfigurationGroup
            ConfigurationGroup = ConfigurationGroupEnum.PlannedRoutes;

            // Nothing is awaited, so an already completed task is returned; its true result is not
            // visible through the non-generic Task return type.
            return Task.FromResult(true);
        }
    }
}
