/*
 * The bindable execution state of one service: pick and service types, reimbursement and shipping
 * cost data, return handling, identity checks, a detail photo, barcodes and volumes. Stored
 * properties raise change notifications through the inherited Model when their value changes.
 * ServiceAmount, ShippingCost, DepositedVolumes and PartialDelivery are computed on each read from
 * those stored values. The constructor fills the strings with empty text, creates an empty volume
 * list and a new photo, so a fresh instance never has null Volumes or AssociatedDetailPhoto.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Every setter with a backing field compares first and only assigns and notifies on a
    /// difference; repeated assignment of an equal value is silent.
    /// </summary>
    public class ServiceExecution : Model
    {
        private string _serviceNumber;
        private ServicePickTypeEnum _pickType;
        private ServiceTypeEnum _serviceType;
        /// <summary>
        /// The signed reimbursement; this is the value that ServiceAmount adds in.
        /// </summary>
        private decimal _reembursement;
        /// <summary>
        /// Stored on its own: nothing in this class derives it from the reimbursement, so callers
        /// must keep the two in step.
        /// </summary>
        private decimal _reembursementAbs;
        private ServiceReimbursementTypeEnum _reembursementType;
        private bool _mustPayShipment;
        private bool _shippingCostSelectable;
        private bool _shippingCostPaid;
        private decimal _shippingCostReference;
        private ServiceCommitionTypeEnum _commitionType;
        private string _returnServiceNumber;
        private bool _returnPicked;
        private string _customerFiscalID;
        private bool _mustAskClientIdInValorization;
        private bool _mustFillDni;
        private bool _mustSelectSignerName;
        /// <summary>
        /// A string, not a bool like the other Must flags, so its values are whatever text the
        /// caller stores.
        /// </summary>
        private string _mustPickReturn;
        private PhotoInfo _associatedDetailPhoto;
        /// <summary>
        /// The list setter compares references: replacing the list notifies, but adding or removing
        /// items in the current list does not.
        /// </summary>
        private List<string> _barcodes;
        private int _volumesProcessed;
        private int _volumesTotal;
        private List<Volume> _volumes;
        private VolumesManagementEnum _volumeManagement;

        public string ServiceNumber
        {
            get
            {
                return _serviceNumber;
            }

            set
            {
                if (_serviceNumber != value)
                {
                    _serviceNumber = value;
                    RaisePropertyChanged(() => ServiceNumber);
                }
            }
        }

        public ServicePickTypeEnum PickType
        {
            get
            {
                return _pickType;
            }

            set
            {
                if (_pickType != value)
                {
                    _pickType = value;
                    RaisePropertyChanged(() => PickType);
                }
            }
        }

        public ServiceTypeEnum ServiceType
        {
            get
            {
                return _serviceType;
            }

            set
            {
                if (_serviceType != value)
                {
                    _serviceType = value;
                    RaisePropertyChanged(() => ServiceType);
                }
            }
        }

        /// <summary>
        /// Feeds ServiceAmount; a change notifies only for this name, not for ServiceAmount.
        /// </summary>
        public decimal Reembursement
        {
            get
            {
                return _reembursement;
            }

            set
            {
                if (_reembursement != value)
                {
                    _reembursement = value;
                    RaisePropertyChanged(() => Reembursement);
                }
            }
        }

        public decimal ReembursementAbs
        {
            get
            {
                return _reembursementAbs;
            }

            set
            {
                if (_reembursementAbs != value)
                {
                    _reembursementAbs = value;
                    RaisePropertyChanged(() => ReembursementAbs);
                }
            }
        }

        public ServiceReimbursementTypeEnum ReembursementType
        {
            get
            {
                return _reembursementType;
            }

            set
            {
                if (_reembursementType != value)
                {
                    _reembursementType = value;
                    RaisePropertyChanged(() => ReembursementType);
                }
            }
        }

        /// <summary>
        /// Not read by ShippingCost or ServiceAmount; only ShippingCostPaid decides whether the
        /// reference cost counts.
        /// </summary>
        public bool MustPayShipment
        {
            get
            {
                return _mustPayShipment;
            }

            set
            {
                if (_mustPayShipment != value)
                {
                    _mustPayShipment = value;
                    RaisePropertyChanged(() => MustPayShipment);
                }
            }
        }

        public bool ShippingCostSelectable
        {
            get
            {
                return _shippingCostSelectable;
            }

            set
            {
                if (_shippingCostSelectable != value)
                {
                    _shippingCostSelectable = value;
                    RaisePropertyChanged(() => ShippingCostSelectable);
                }
            }
        }

        /// <summary>
        /// Selects whether ShippingCostReference counts toward ShippingCost and ServiceAmount.
        /// </summary>
        public bool ShippingCostPaid
        {
            get
            {
                return _shippingCostPaid;
            }

            set
            {
                if (_shippingCostPaid != value)
                {
                    _shippingCostPaid = value;
                    RaisePropertyChanged(() => ShippingCostPaid);
                }
            }
        }

        /// <summary>
        /// The cost that applies once ShippingCostPaid is true; while it is false this value is
        /// ignored.
        /// </summary>
        public decimal ShippingCostReference
        {
            get
            {
                return _shippingCostReference;
            }

            set
            {
                if (_shippingCostReference != value)
                {
                    _shippingCostReference = value;
                    RaisePropertyChanged(() => ShippingCostReference);
                }
            }
        }

        public ServiceCommitionTypeEnum CommitionType
        {
            get
            {
                return _commitionType;
            }

            set
            {
                if (_commitionType != value)
                {
                    _commitionType = value;
                    RaisePropertyChanged(() => CommitionType);
                }
            }
        }

        public string ReturnServiceNumber
        {
            get
            {
                return _returnServiceNumber;
            }

            set
            {
                if (_returnServiceNumber != value)
                {
                    _returnServiceNumber = value;
                    RaisePropertyChanged(() => ReturnServiceNumber);
                }
            }
        }

        public bool ReturnPicked
        {
            get
            {
                return _returnPicked;
            }

            set
            {
                if (_returnPicked != value)
                {
                    _returnPicked = value;
                    RaisePropertyChanged(() => ReturnPicked);
                }
            }
        }

        public string CustomerFiscalID
        {
            get
            {
                return _customerFiscalID;
            }

            set
            {
                if (_customerFiscalID != value)
                {
                    _customerFiscalID = value;
                    RaisePropertyChanged(() => CustomerFiscalID);
                }
            }
        }

        public bool MustAskClientIdInValorization
        {
            get
            {
                return _mustAskClientIdInValorization;
            }

            set
            {
                if (_mustAskClientIdInValorization != value)
                {
                    _mustAskClientIdInValorization = value;
                    RaisePropertyChanged(() => MustAskClientIdInValorization);
                }
            }
        }

        public bool MustFillDni
        {
            get => _mustFillDni;

            set
            {
                if (_mustFillDni != value)
                {
                    _mustFillDni = value;
                    RaisePropertyChanged(nameof(MustFillDni));
                }
            }
        }

        /// <summary>
        /// Backed by _mustSelectSignerName; the notification uses the property name
        /// MustSelectSignerType.
        /// </summary>
        public bool MustSelectSignerType
        {
            get => _mustSelectSignerName;

            set
            {
                if (_mustSelectSignerName != value)
                {
                    _mustSelectSignerName = value;
                    RaisePropertyChanged(nameof(MustSelectSignerType));
                }
            }
        }
        public string MustPickReturn
        {
            get
            {
                return _mustPickReturn;
            }

            set
            {
                if (_mustPickReturn != value)
                {
                    _mustPickReturn = value;
                    RaisePropertyChanged(() => MustPickReturn);
                }
            }
        }

        /// <summary>
        /// Sum of the effective shipping cost and the reimbursement. With a reference cost of 5.50,
        /// a reimbursement of 20 and ShippingCostPaid true the result is 25.50; with
        /// ShippingCostPaid false it is 20.
        /// </summary>
        public decimal ServiceAmount => ShippingCost + Reembursement;

        /// <summary>
        /// Zero unless ShippingCostPaid is true, in which case it is ShippingCostReference.
        /// </summary>
        public decimal ShippingCost => !ShippingCostPaid ? decimal.Zero : ShippingCostReference;

        /// <summary>
        /// Newtonsoft skips this back-reference when writing and reading JSON, so a deserialized
        /// execution has Parent null until code sets it.
        /// </summary>
        [JsonIgnore]
        public ServiceEntity Parent { get; set; }

        /// <summary>
        /// Compared by reference, so assigning another PhotoInfo instance notifies even if its
        /// contents match.
        /// </summary>
        public PhotoInfo AssociatedDetailPhoto
        {
            get
            {
                return _associatedDetailPhoto;
            }
            set
            {
                if (_associatedDetailPhoto != value)
                {
                    _associatedDetailPhoto = value;
                    RaisePropertyChanged(() => AssociatedDetailPhoto);
                }
            }
        }

        /// <summary>
        /// True only when a photo object exists and its Path is non-empty; the empty PhotoInfo from
        /// the constructor alone does not count unless its Path is set.
        /// </summary>
        public bool HasAssociatedDetailPhoto => AssociatedDetailPhoto != null && !string.IsNullOrEmpty(AssociatedDetailPhoto.Path);

        public List<string> Barcodes
        {
            get
            {
                return _barcodes;
            }

            set
            {
                if (_barcodes != value)
                {
                    _barcodes = value;
                    RaisePropertyChanged(() => Barcodes);
                }
            }
        }

        /// <summary>
        /// An auto-property, so changes to it raise no notification.
        /// </summary>
        public bool HasGeneratedConfirmedOperation { get; set; }

        public int VolumesProcessed
        {
            get
            {
                return _volumesProcessed;
            }

            set
            {
                if (_volumesProcessed != value)
                {
                    _volumesProcessed = value;
                    RaisePropertyChanged(() => VolumesProcessed);
                }
            }
        }

        public int VolumesTotal
        {
            get
            {
                return _volumesTotal;
            }

            set
            {
                if (_volumesTotal != value)
                {
                    _volumesTotal = value;
                    RaisePropertyChanged(() => VolumesTotal);
                }
            }
        }

        /// <summary>
        /// Starts as an empty list from the constructor; assigning null later makes
        /// DepositedVolumes return 0.
        /// </summary>
        public List<Volume> Volumes
        {
            get
            {
                return _volumes;
            }
            set
            {
                if (_volumes != value)
                {
                    _volumes = value;
                    RaisePropertyChanged(() => Volumes);
                }
            }
        }
        /// <summary>
        /// Stored and notified like the other settings; nothing in this class reads it.
        /// </summary>
        public VolumesManagementEnum VolumeManagement
        {
            get
            {
                return _volumeManagement;
            }

            set
            {
                if (_volumeManagement != value)
                {
                    _volumeManagement = value;
                    RaisePropertyChanged(() => VolumeManagement);
                }
            }
        }

        /// <summary>
        /// Counts volumes whose DepositState is Deposited or DepositFinalized; a null list gives 0.
        /// Volume.DepositState does not notify, so nothing signals when this count changes.
        /// </summary>
        public int DepositedVolumes => (Volumes
                                                  ?.Where(v => v.DepositState == VolumeDepositStateEnum.Deposited
                                                           || v.DepositState == VolumeDepositStateEnum.DepositFinalized)
                                                   .Count()) ?? 0;

        /// <summary>
        /// Chooses its basis by whether any volume is deposited. With VolumesTotal 3 and 2
        /// deposited it is true; with 3 deposited it is false; with none deposited and
        /// VolumesProcessed 3 it falls back to 3 &lt; 3, false.
        /// </summary>
        public bool PartialDelivery
        {
            get
            {
                // Read once so the count is not computed twice.
                var depositedVolumes = this.DepositedVolumes;
                return depositedVolumes > 0 ? depositedVolumes < VolumesTotal : VolumesProcessed < VolumesTotal;
            }
        }

        /// <summary>
        /// Assigning the defaults goes through the setters; fields that already hold equal values,
        /// such as the false flags, stay silent.
        /// </summary>
        public ServiceExecution()
        {
            ReturnPicked = false;
            ReturnServiceNumber = "";
            ShippingCostPaid = false;
            ServiceNumber = "";
            CustomerFiscalID = "";

            // An empty list keeps Volumes non-null for DepositedVolumes and for callers that add
            // volumes.
            Volumes = new List<Volume>();
            AssociatedDetailPhoto = new PhotoInfo();
        }
    }
}
