/*
 * Sets up the PlannedRouteVehicleType entry as a read-only combo-list setting in the Movil group.
 * InitializeAsync fills the base metadata, then calls LoadDefaultPlannedRouteVehicleTypes to build
 * five entries (bike, foot, car, motorbike, van) with localized labels. It turns those entries
 * into the Options map, keyed by each enum value's string form. The same call also fills
 * PlannedRouteVehicleTypesList, so that property stays null until InitializeAsync has run. The van
 * entry is preselected.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes
{
    public class ConfigurationPlannedRouteVehicleType : ConfigurationList
    {
        /// <summary>
        /// Expression-bodied, so it resolves the text binder from the MvvmCross container on every
        /// access; each of the five GetText calls below does its own resolve, and the binder has to
        /// be registered before InitializeAsync runs.
        /// </summary>
        protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        
        /// <summary>
        /// Set only as a side effect of LoadDefaultPlannedRouteVehicleTypes; it is a separate
        /// collection from the one that method returns, so adding or removing items in one is not
        /// seen in the other.
        /// </summary>
        public ObservableCollection<PlannedRouteVehicleTypeInfo> PlannedRouteVehicleTypesList { get; private set; }


        public ConfigurationPlannedRouteVehicleType(ConfigurationTypeEnum configType, IGeneralConfiguration generalConfiguration, IParametersManager parametersManager)
            : base(configType, generalConfiguration, parametersManager)
        {
        }

        public override Task InitializeAsync()
        {
            ConfigurationType = ConfigurationTypeEnum.PlannedRouteVehicleType;
            Order = 0;
            Accessibility = ConfigurationAccessibilityEnum.Read;
            ConfigurationKind = ConfigurationKindEnum.ComboList;
            Description = ConfigurationTypeEnum.PlannedRouteVehicleType.GetStringVal();

            // Keys are the enum string values and values are the localized labels; ToDictionary
            // throws if two entries produce the same key string.
            Options = LoadDefaultPlannedRouteVehicleTypes().ToDictionary(k => k.Id.GetStringVal(), v => v.Description);
            // The default is the key of the van entry, which is one of the five Options keys built
            // just above.
            Value = PlannedRouteVehicleTypeEnum.Van.GetStringVal();
            ConfigurationGroup = ConfigurationGroupEnum.Movil;
            return Task.FromResult(true);
        }

        private ObservableCollection<PlannedRouteVehicleTypeInfo> LoadDefaultPlannedRouteVehicleTypes()

        {
            var plannedRouteVehicleTypes = new List<PlannedRouteVehicleTypeInfo>();

            PlannedRouteVehicleTypeInfo bike = new PlannedRouteVehicleTypeInfo
            {
                Id = PlannedRouteVehicleTypeEnum.Bike,
                Description = TextSource.GetText("Label_item_VehicleTypeBike")
            };
            plannedRouteVehicleTypes.Add(bike);

            PlannedRouteVehicleTypeInfo foot = new PlannedRouteVehicleTypeInfo
            {
                Id = PlannedRouteVehicleTypeEnum.Foot,
                Description = TextSource.GetText("Label_item_VehicleTypeFoot")
            };
            plannedRouteVehicleTypes.Add(foot);

            PlannedRouteVehicleTypeInfo car = new PlannedRouteVehicleTypeInfo
            {
                Id = PlannedRouteVehicleTypeEnum.Car,
                Description = TextSource.GetText("Label_item_VehicleTypeCar")
            };
            plannedRouteVehicleTypes.Add(car);

            PlannedRouteVehicleTypeInfo motorbike = new PlannedRouteVehicleTypeInfo
            {
                Id = PlannedRouteVehicleTypeEnum.Motorbike,
                Description = TextSource.GetText("Label_item_VehicleTypeMoto")
            };
            plannedRouteVehicleTypes.Add(motorbike);

            PlannedRouteVehicleTypeInfo van = new PlannedRouteVehicleTypeInfo
            {
                Id = PlannedRouteVehicleTypeEnum.Van,
                Description = TextSource.GetText("Label_item_VehicleTypeVan")
            };
            plannedRouteVehicleTypes.Add(van);

            this.PlannedRouteVehicleTypesList = new ObservableCollection<PlannedRouteVehicleTypeInfo>(plannedRouteVehicleTypes);
            return new ObservableCollection<PlannedRouteVehicleTypeInfo>(plannedRouteVehicleTypes);
        }
    }
}
