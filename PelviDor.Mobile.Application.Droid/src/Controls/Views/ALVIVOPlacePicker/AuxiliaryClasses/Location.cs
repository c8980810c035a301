/*
 * Latitude and longitude in degrees, as read from the geometry JSON of a result.
 */
namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class Location
    {
        public double Lat { get; set; }
        public double Lng { get; set; }
    }
}
