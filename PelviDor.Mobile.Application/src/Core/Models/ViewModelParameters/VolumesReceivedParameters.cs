/*
 * Holds service numbers, an anomaly origin, two context flags, and regex, icon, hint and title
 * texts. The defaults are an empty list, the AnomalySelection origin and empty strings, so readers
 * can enumerate and format without null checks.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class VolumesReceivedParameters
    {
        public IEnumerable<string> ServiceNumbers { get; set; } = new List<string>();

        public AnomalyOrigin AnomalyOrigin { get; set; } = AnomalyOrigin.AnomalySelection;

        public bool IsAnomalyContext { get; set; }

        public bool IsDeliveryType { get; set; }

        public string Regex { get; set; } = "";

        public string Icon { get; set; } = "";

        public string Hint { get; set; } = "";

        public string Title { get; set; } = "";
    }
}
