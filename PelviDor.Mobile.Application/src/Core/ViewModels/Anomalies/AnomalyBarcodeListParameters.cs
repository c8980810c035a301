/*
 * Carries what the anomaly barcode list screen is opened with: display texts, icons, a typed-entry
 * pattern, starting barcodes and allowed barcode type codes.
 */
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
	public class AnomalyBarcodeListParameters
    {
        public string UserEntryRegex { get; set; }

        public string UserEntryHint { get; set; }

        public string UserEntryIcon { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public int TotalBarcodes { get; set; }

        public List<AnomalyBarcodes> Barcodes { get; set; } = null;

        /// <summary>
        /// When null, the view model allows S12, S19 and S22.
        /// </summary>
        public List<string> BarcodesTypes { get; set; } = null;
    }
}
