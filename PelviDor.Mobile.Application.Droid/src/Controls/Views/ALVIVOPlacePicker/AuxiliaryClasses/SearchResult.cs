/*
 * Deserialized web service reply: the result list plus a status string that GoogleMapsAPI sets.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class SearchResult
    {
        public List<SimplePlace> Results { get; set; }
        public string Status { get; set; }
    }
}
