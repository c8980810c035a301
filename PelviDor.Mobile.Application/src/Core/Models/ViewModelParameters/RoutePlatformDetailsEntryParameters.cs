/*
 * Carries a serialized vehicle string and its license plate, with no user name.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class RoutePlatformDetailsEntryParameters
    {
        public string vehicleSerialize { get; set; }

        public string vehicleLicensePlate { get; set; }
    }
}
