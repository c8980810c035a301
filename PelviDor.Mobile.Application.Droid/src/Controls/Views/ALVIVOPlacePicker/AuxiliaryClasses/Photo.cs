/*
 * Photo entry of a search result: its pixel size, its attribution HTML and the reference used to
 * request the image.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class Photo
    {
        public int Height { get; set; }
        public List<string> Html_Attributions { get; set; }
        public string Photo_Reference { get; set; }
        public int Width { get; set; }
    }
}
