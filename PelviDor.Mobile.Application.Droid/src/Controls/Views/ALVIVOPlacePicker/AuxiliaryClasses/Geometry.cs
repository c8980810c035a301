/*
 * JSON shape that holds the coordinates of a search result under Location.
 */
namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class Geometry
    {
        public Location Location { get; set; }
    }
}
