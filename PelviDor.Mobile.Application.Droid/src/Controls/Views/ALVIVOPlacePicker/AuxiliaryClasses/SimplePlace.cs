/*
 * One result entry of a Maps web service reply.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class SimplePlace
    {
        public Geometry Geometry { get; set; }
        /// <summary>
        /// Photos and Types start out empty, so a reply that lacks those arrays leaves empty lists
        /// rather than null.
        /// </summary>
        public List<Photo> Photos { get; set; } = new List<Photo>();
        public string Name { get; set; }
        public string PlaceId { get; set; }
        public List<string> Types { get; set; } = new List<string>();
        public string Vicinity { get; set; }
        public string Formatted_Address { get; set; }
    }
}
