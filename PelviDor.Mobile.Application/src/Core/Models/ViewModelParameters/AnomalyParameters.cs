/*
 * Groups the values a caller sets before navigating with anomaly data: service and label
 * identifiers, volume and barcode counts, the Anomaly itself, the navigation origin, the pick type
 * and the initial observations. It extends CitiboxBaseParameters, so everything that type holds
 * travels along too. Every member is a plain auto-property with no validation, so any combination
 * of set and unset values may arrive.
 */
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class AnomalyParameters : CitiboxBaseParameters
    {
        #region Properties

        public string ServicesNumbers { get; set; }

        public int CountVolumes { get; set; }

        public string ServiceNumber { get; set; }

        public Anomaly Anomaly { get; set; }

        public AnomalyOrigin AnomalyNavigationOrigin { get; set; }

        public bool IsDelivery { get; set; }

        public int CountBarcodes { get; set; }

        public string LabelCode { get; set; }

        public string PhoneNumber { get; set; }

        public string Notes { get; set; }

        public ServicePickTypeEnum PickType { get; set; }

        public string CourierSubTitle { get; set; }

        public int VolumeId { get; set; }

        /// <summary>
        /// Both observation strings start as empty strings rather than null, so a receiver can read
        /// them without a null check when the caller never sets them, while the other string
        /// properties default to null.
        /// </summary>
        public string InitialObservations { get; set; } = string.Empty;

        public string InitialObservationsStateParameterId { get; set; } = string.Empty;

        #endregion
    }
}
