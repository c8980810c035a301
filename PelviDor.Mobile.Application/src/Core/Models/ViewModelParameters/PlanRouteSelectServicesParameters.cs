/*
 * Bundles planning choices: a late-deliveries flag, the selected vehicle and service types (each
 * an enum key with display text), a start time string, a starting place name and a GPS position.
 * The key-value pairs are structs, so an unset one holds the default key and null text.
 */
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Plugins.GpsStatus.Core;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class PlanRouteSelectServicesParameters
    {
        public bool AllowLateDeliveries { get; set; }

        public KeyValuePair<PlannedRouteVehicleTypeEnum, string> SelectedVehicleTypes { get; set; }

        public string StartTime { get; set; }

        public KeyValuePair<PlanRoutesServicesTypesEnum, string> SelectedServicesTypes { get; set; }

        public string StartingPlace { get; set; }

        public GpsInformation StartingPosition { get; set; }
    }
}
