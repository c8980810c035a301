/*
 * Mutable data holder pairing a serialized planned route with start and finish times as text and a
 * named starting place with its latitude and longitude.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ConfirmRouteParameters
    {
        public string PlannedRouteSerialized { get; set; }

        public string StartTime { get; set; }

        public string FinishTime { get; set; }

        public string StartingPlace { get; set; }

        public double StartingPlaceLatitude { get; set; }

        public double StartingPlaceLongitude { get; set; }
    }
}
