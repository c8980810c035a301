/*
 * Carries the settings for opening a Citibox box as plain settable properties with no checks. The
 * base class holds the shipment fields (notes, tracking, pick type, phone, label), and the derived
 * class adds the volume, box, size and context fields.
 */
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Application.Core.ViewModels.Citibox
{
    public class CitiboxBaseParameters
    {
        public string Notes { get; set; }
        public string TrackingNumber { get; set; }
        public ServicePickTypeEnum PickType { get; set; }
        public string PhoneNumber { get; set; }
        public string LabelCode { get; set; }
    }

    public class OpenCitiboxBoxParameters : CitiboxBaseParameters
    {
        /// <summary>
        /// The flags default to false, and VolumeNumber defaults to an empty string rather than
        /// null.
        /// </summary>
        public bool IsCompleteParcelDelivery { get; set; } = false;
        public string ServiceResumeInformation { get; set; }
        public string VolumeNumber { get; set; } = "";
        public string BoxNumber { get; set; }
        /// <summary>
        /// The four size fields are plain ints and stay 0 unless a caller sets them.
        /// </summary>
        public int Weight { get; set; }
        public int Width { get; set; }
        public int Depth { get; set; }
        public int Height { get; set; }
        public string BoxCode { get; set; }
        public bool IsAffectedVolumesContext { get; set; } = false;
    }
}
