/*
 * Holds a latitude and longitude pair as doubles, both zero by default.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class StreetViewParameters
    {
        public double Latitud { get; set; }

        public double Longitud { get; set; }
    }
}
