/*
 * Same three strings as the entry holder: serialized vehicle, license plate and user name.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class RouteFranchiseDetailsExitParameters
    {
        public string vehicleSerialize { get; set; }

        public string vehicleLicensePlate { get; set; }

        public string Username { get; set; }
    }
}
