/*
 * Same two strings as the platform entry holder: serialized vehicle and license plate.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class RoutePlatformDetailsExitParameters
    {
        public string vehicleSerialize { get; set; }

        public string vehicleLicensePlate { get; set; }
    }
}
