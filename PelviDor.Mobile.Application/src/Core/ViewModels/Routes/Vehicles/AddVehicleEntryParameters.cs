/*
 * Parameter model with no members beyond those inherited from Model.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.ViewModels.Routes.Vehicles
{
    public class AddVehicleEntryParameters : Model
    {
        public AddVehicleEntryParameters() { }
    }
}
