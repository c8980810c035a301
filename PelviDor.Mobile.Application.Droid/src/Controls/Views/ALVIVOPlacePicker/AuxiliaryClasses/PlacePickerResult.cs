/*
 * Pairs a picker status with the list of places it produced.
 */
using Google.Places;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class PlacePickerResult
    {
        public PlacePickerStatusEnum Status { get; set; }
        public List<Place> Places { get; set; }
    }
}
