/*
 * Holds the state of one service record for the app's views and keeps a few pairs of values in
 * step. The constructor marks a new record as changed from the terminal and gives it a placeholder
 * RowVersion; from then on each setter compares, stores and notifies. AssignedFranchiseID,
 * AssignedMessengerID, DeliveredVolumes, CurrentState and CompletionTries also push their new
 * value into an UpToDate partner, and the partner's notification fires before their own.
 * UpToDateVolumes needs the MvvmCross IoC container to hold a JSON converter, because each change
 * parses the text into VolumesList. VolumesList and HasGpsLocation are computed reads with no
 * setter.
 */
using JalvaNex.Libraries.Core.Models;
using MvvmCross;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    #region ServiceEntity

    /// <summary>
    /// Change-notifying record for one courier job, bound by the app's views. Every property with a
    /// backing field raises PropertyChanged only when the new value differs from the stored one, so
    /// assigning the same value again is silent. Several "assigned", "current" and "delivered"
    /// setters also copy into an UpToDate twin. The parcel list is rebuilt from JSON whenever
    /// UpToDateVolumes changes.
    /// </summary>
    public class ServiceEntity : Model
    {
        /// <summary>
        /// TimeLimitFormat: yyyyMMdd HHmm
        /// </summary>
        public static string TimeLimitFormat = "yyyyMMdd HHmm";

        /// <summary>
        /// The field initializer for _volumesList runs before this body, so the list already exists
        /// when the constructor starts. Every member the constructor does not set keeps its type
        /// default: strings and nullable values are null, numbers are 0, DateTime fields are
        /// DateTime.MinValue and RecordUID is Guid.Empty.
        /// </summary>
        public ServiceEntity() {
            // Every new instance starts out marked as changed from the terminal. Code that builds
            // entities from other sources has to overwrite LastChangeSource afterwards.
            this.LastChangeSource = LastChangeSourceEnum.Terminal;
            // Gives a new record a non-null one-byte RowVersion, so code reading it does not meet
            // null before a stored version is loaded.
            this.RowVersion = new byte[1];
        }

        #region Properties

        /// <summary>
        /// Null until assigned, since the constructor leaves it alone. No format or length check is
        /// made, so an empty string is stored and notified like any other value.
        /// </summary>
        private string _number;
        public string Number
        {
            get { return this._number; }
            set
            {
                // Strings are compared by value with ordinal, case-sensitive equality, so a change
                // in letter case counts as a change. Null and empty are different values.
                if (this._number != value)
                {
                    this._number = value;
                    // The lambda names the property in code, so a rename done through refactoring
                    // updates the notification along with the property.
                    this.RaisePropertyChanged(() => this.Number);
                }
            }
        }

        /// <summary>
        /// Enums are compared by their underlying integer, so an integer cast to this enum with no
        /// named member is still stored and notified.
        /// </summary>
        private PelviDor.Mobile.Business.Entities.Operation.ServiceTypeEnum _serviceType;
        public PelviDor.Mobile.Business.Entities.Operation.ServiceTypeEnum ServiceType
        {
            get { return this._serviceType; }
            set
            {
                if (this._serviceType != value)
                {
                    this._serviceType = value;
                    this.RaisePropertyChanged(() => this.ServiceType);
                }
            }
        }

        private DateTime _dueOn;
        /// <summary>
        /// DateTime equality compares ticks and ignores Kind. A UTC value and a local value with
        /// the same ticks count as equal, so switching between them raises nothing and the stored
        /// Kind stays as it was.
        /// </summary>
        public DateTime DueOn
        {
            get { return this._dueOn; }
            set
            {
                if (this._dueOn != value)
                {
                    this._dueOn = value;
                    this.RaisePropertyChanged(() => this.DueOn);
                }
            }
        }

        // Fecha de creación del servicio
        private DateTime _createdOn;
        /// <summary>
        /// Uses expression-bodied accessors, which behave the same as the block-bodied ones
        /// elsewhere in the class.
        /// </summary>
        public DateTime CreatedOn
        {
            get => this._createdOn;
            set
            {
                if (this._createdOn != value)
                {
                    this._createdOn = value;
                    this.RaisePropertyChanged(() => this.CreatedOn);
                }
            }
        }

        private int _numberOfVolumes;
        /// <summary>
        /// Not tied to VolumesList or the Volumes text; setting it changes neither, and reparsing
        /// UpToDateVolumes does not update it. Negative values are accepted because nothing checks
        /// the range.
        /// </summary>
        public int NumberOfVolumes
        {
            get { return this._numberOfVolumes; }
            set
            {
                if (this._numberOfVolumes != value)
                {
                    this._numberOfVolumes = value;
                    this.RaisePropertyChanged(() => this.NumberOfVolumes);
                }
            }
        }


        private string _parentService;
        /// <summary>
        /// Kept as plain text, with no link to any other ServiceEntity instance.
        /// </summary>
        public string ParentService
        {
            get { return this._parentService; }
            set
            {
                if (this._parentService != value)
                {
                    this._parentService = value;
                    this.RaisePropertyChanged(() => this.ParentService);
                }
            }
        }

        /// <summary>
        /// Nullable time slots: switching between null and a value raises the notification, and two
        /// equal dates do not.
        /// </summary>
        private DateTime? _timeSlot1From;
        public DateTime? TimeSlot1From
        {
            get { return this._timeSlot1From; }
            set
            {
                if (this._timeSlot1From != value)
                {
                    this._timeSlot1From = value;
                    this.RaisePropertyChanged(() => this.TimeSlot1From);
                }
            }
        }

        private DateTime? _timeSlot1To;
        /// <summary>
        /// Each end of a slot is set on its own, and nothing here checks that To comes after From
        /// or that both ends are present.
        /// </summary>
        public DateTime? TimeSlot1To
        {
            get { return this._timeSlot1To; }
            set
            {
                if (this._timeSlot1To != value)
                {
                    this._timeSlot1To = value;
                    this.RaisePropertyChanged(() => this.TimeSlot1To);
                }
            }
        }

        private DateTime? _timeSlot2From;
        /// <summary>
        /// The second delivery slot works like the first, with its own fields and notifications,
        /// and it is never copied from or into the first slot.
        /// </summary>
        public DateTime? TimeSlot2From
        {
            get { return this._timeSlot2From; }
            set
            {
                if (this._timeSlot2From != value)
                {
                    this._timeSlot2From = value;
                    this.RaisePropertyChanged(() => this.TimeSlot2From);
                }
            }
        }

        private DateTime? _timeSlot2To;
        public DateTime? TimeSlot2To
        {
            get { return this._timeSlot2To; }
            set
            {
                if (this._timeSlot2To != value)
                {
                    this._timeSlot2To = value;
                    this.RaisePropertyChanged(() => this.TimeSlot2To);
                }
            }
        }

        /// <summary>
        /// Kept as text rather than DateTime. Parsing it is left to callers, using TimeLimitFormat.
        /// </summary>
        private string _timeLimit;
        /// <summary>
        /// Because the value is text, two strings for the same moment that differ only in spacing
        /// or seconds count as different values and both raise notifications.
        /// </summary>
        public string TimeLimit
        {
            get { return this._timeLimit; }
            set
            {
                if (this._timeLimit != value)
                {
                    this._timeLimit = value;
                    this.RaisePropertyChanged(() => this.TimeLimit);
                }
            }
        }

        private PelviDor.Mobile.Business.Entities.Operation.CollectTypeEnum _collectType;
        /// <summary>
        /// Stored as the enum with no cross-check against ServiceType.
        /// </summary>
        public PelviDor.Mobile.Business.Entities.Operation.CollectTypeEnum CollectType
        {
            get { return this._collectType; }
            set
            {
                if (this._collectType != value)
                {
                    this._collectType = value;
                    this.RaisePropertyChanged(() => this.CollectType);
                }
            }
        }

        private decimal _weight;
        /// <summary>
        /// Decimal equality compares numeric value, not scale. With 1.0m stored, assigning 1.00m is
        /// treated as no change, so the field keeps 1.0m and nothing is raised.
        /// </summary>
        public decimal Weight
        {
            get { return this._weight; }
            set
            {
                if (this._weight != value)
                {
                    this._weight = value;
                    this.RaisePropertyChanged(() => this.Weight);
                }
            }
        }

        private int _score;
        /// <summary>
        /// A plain counter with no lower or upper bound enforced; ScoreCredit is a separate value
        /// that this setter does not touch.
        /// </summary>
        public int Score
        {
            get { return this._score; }
            set
            {
                if (this._score != value)
                {
                    this._score = value;
                    this.RaisePropertyChanged(() => this.Score);
                }
            }
        }

        private PelviDor.Mobile.Business.Entities.Operation.ServiceManagementTypeEnum _otherManagement;
        /// <summary>
        /// Same compare, store and notify pattern as the other enum properties.
        /// </summary>
        public PelviDor.Mobile.Business.Entities.Operation.ServiceManagementTypeEnum OtherManagement
        {
            get { return this._otherManagement; }
            set
            {
                if (this._otherManagement != value)
                {
                    this._otherManagement = value;
                    this.RaisePropertyChanged(() => this.OtherManagement);
                }
            }
        }

        private PelviDor.Mobile.Business.Entities.Operation.ServiceConfirmationTypeEnum _confirmOperation;
        /// <summary>
        /// Enum value only; nothing in this class acts on it.
        /// </summary>
        public PelviDor.Mobile.Business.Entities.Operation.ServiceConfirmationTypeEnum ConfirmOperation
        {
            get { return this._confirmOperation; }
            set
            {
                if (this._confirmOperation != value)
                {
                    this._confirmOperation = value;
                    this.RaisePropertyChanged(() => this.ConfirmOperation);
                }
            }
        }

        private string _envelopeNumber;
        /// <summary>
        /// Free text with no format check.
        /// </summary>
        public string EnvelopeNumber
        {
            get { return this._envelopeNumber; }
            set
            {
                if (this._envelopeNumber != value)
                {
                    this._envelopeNumber = value;
                    this.RaisePropertyChanged(() => this.EnvelopeNumber);
                }
            }
        }

        private string _mustPickReturn;
        /// <summary>
        /// Kept as a string, so any text, including empty, is stored as given.
        /// </summary>
        public string MustPickReturn
        {
            get { return this._mustPickReturn; }
            set
            {
                if (this._mustPickReturn != value)
                {
                    this._mustPickReturn = value;
                    this.RaisePropertyChanged(() => this.MustPickReturn);
                }
            }
        }

        private int _scoreCredit;
        /// <summary>
        /// Independent of Score: setting either one leaves the other unchanged.
        /// </summary>
        public int ScoreCredit
        {
            get { return this._scoreCredit; }
            set
            {
                if (this._scoreCredit != value)
                {
                    this._scoreCredit = value;
                    this.RaisePropertyChanged(() => this.ScoreCredit);
                }
            }
        }

        private ServiceCommitionTypeEnum _commitionType;
        /// <summary>
        /// The enum's name is used as it stands; compared by its underlying value like the other
        /// enums.
        /// </summary>
        public ServiceCommitionTypeEnum CommitionType
        {
            get { return this._commitionType; }
            set
            {
                if (this._commitionType != value)
                {
                    this._commitionType = value;
                    this.RaisePropertyChanged(() => this.CommitionType);
                }
            }
        }

        private ServiceReimbursementTypeEnum _reimbursementType;
        /// <summary>
        /// Stored on its own; ServiceReimbursement holds the matching amount and is not derived
        /// from this type.
        /// </summary>
        public ServiceReimbursementTypeEnum ReimbursementType
        {
            get { return this._reimbursementType; }
            set
            {
                if (this._reimbursementType != value)
                {
                    this._reimbursementType = value;
                    this.RaisePropertyChanged(() => this.ReimbursementType);
                }
            }
        }

        private string _serviceCode;
        /// <summary>
        /// ServiceCode and ServiceTypeCode are separate texts and neither is derived from
        /// ServiceType.
        /// </summary>
        public string ServiceCode
        {
            get { return this._serviceCode; }
            set
            {
                if (this._serviceCode != value)
                {
                    this._serviceCode = value;
                    this.RaisePropertyChanged(() => this.ServiceCode);
                }
            }
        }

        private string _serviceTypeCode;
        /// <summary>
        /// Case-sensitive comparison, so codes that differ only in letter case count as a change.
        /// </summary>
        public string ServiceTypeCode
        {
            get { return this._serviceTypeCode; }
            set
            {
                if (this._serviceTypeCode != value)
                {
                    this._serviceTypeCode = value;
                    this.RaisePropertyChanged(() => this.ServiceTypeCode);
                }
            }
        }

        private string _subscriberNumber;
        /// <summary>
        /// Free text with no format check.
        /// </summary>
        public string SubscriberNumber
        {
            get { return this._subscriberNumber; }
            set
            {
                if (this._subscriberNumber != value)
                {
                    this._subscriberNumber = value;
                    this.RaisePropertyChanged(() => this.SubscriberNumber);
                }
            }
        }

        private Guid _recordUID;
        /// <summary>
        /// Guid equality compares the value, so assigning a new Guid instance that holds the same
        /// value raises nothing. The default is Guid.Empty until one is assigned.
        /// </summary>
        public Guid RecordUID
        {
            get { return this._recordUID; }
            set
            {
                if (this._recordUID != value)
                {
                    this._recordUID = value;
                    this.RaisePropertyChanged(() => this.RecordUID);
                }
            }
        }

        private string _relatedPickingSrvNr;
        /// <summary>
        /// Another service's number, kept as text; nothing here looks up or checks that service.
        /// </summary>
        public string RelatedPickingSrvNr
        {
            get { return this._relatedPickingSrvNr; }
            set
            {
                if (this._relatedPickingSrvNr != value)
                {
                    this._relatedPickingSrvNr = value;
                    this.RaisePropertyChanged(() => this.RelatedPickingSrvNr);
                }
            }
        }

        private decimal _sourceAmount;
        /// <summary>
        /// The amount properties from here on are independent decimals: none is computed from
        /// another, and changing one never updates the rest.
        /// </summary>
        public decimal SourceAmount
        {
            get { return this._sourceAmount; }
            set
            {
                if (this._sourceAmount != value)
                {
                    this._sourceAmount = value;
                    this.RaisePropertyChanged(() => this.SourceAmount);
                }
            }
        }

        private decimal _serviceAmount;
        /// <summary>
        /// A change in scale alone, such as 5.0m replaced by 5.00m, does not count as a change.
        /// </summary>
        public decimal ServiceAmount
        {
            get { return this._serviceAmount; }
            set
            {
                if (this._serviceAmount != value)
                {
                    this._serviceAmount = value;
                    this.RaisePropertyChanged(() => this.ServiceAmount);
                }
            }
        }

        private decimal _serviceReimbursement;
        /// <summary>
        /// Stored as given, with no check against ReimbursementType.
        /// </summary>
        public decimal ServiceReimbursement
        {
            get { return this._serviceReimbursement; }
            set
            {
                if (this._serviceReimbursement != value)
                {
                    this._serviceReimbursement = value;
                    this.RaisePropertyChanged(() => this.ServiceReimbursement);
                }
            }
        }

        private decimal _serviceAmmountPaid;
        /// <summary>
        /// The property name is used as it stands; nothing compares it with ServiceAmount.
        /// </summary>
        public decimal ServiceAmmountPaid
        {
            get { return this._serviceAmmountPaid; }
            set
            {
                if (this._serviceAmmountPaid != value)
                {
                    this._serviceAmmountPaid = value;
                    this.RaisePropertyChanged(() => this.ServiceAmmountPaid);
                }
            }
        }

        private decimal _sourceAmountWithoutCommition;
        /// <summary>
        /// Kept next to SourceAmount but never computed from it or from CommitionType.
        /// </summary>
        public decimal SourceAmountWithoutCommition
        {
            get { return this._sourceAmountWithoutCommition; }
            set
            {
                if (this._sourceAmountWithoutCommition != value)
                {
                    this._sourceAmountWithoutCommition = value;
                    this.RaisePropertyChanged(() => this.SourceAmountWithoutCommition);
                }
            }
        }

        private string _pickingNotes;
        /// <summary>
        /// Picking and delivery notes are separate texts, and the general Notes property is a third
        /// one.
        /// </summary>
        public string PickingNotes
        {
            get { return this._pickingNotes; }
            set
            {
                if (this._pickingNotes != value)
                {
                    this._pickingNotes = value;
                    this.RaisePropertyChanged(() => this.PickingNotes);
                }
            }
        }

        private string _deliveryNotes;
        /// <summary>
        /// Free text; a null or empty value is stored as given.
        /// </summary>
        public string DeliveryNotes
        {
            get { return this._deliveryNotes; }
            set
            {
                if (this._deliveryNotes != value)
                {
                    this._deliveryNotes = value;
                    this.RaisePropertyChanged(() => this.DeliveryNotes);
                }
            }
        }

        private string _customerName;
        /// <summary>
        /// The Customer fields from here on are each set on their own; nothing builds a full
        /// address from them or checks them together.
        /// </summary>
        public string CustomerName
        {
            get { return this._customerName; }
            set
            {
                if (this._customerName != value)
                {
                    this._customerName = value;
                    this.RaisePropertyChanged(() => this.CustomerName);
                }
            }
        }

        private string _customerDepartment;
        public string CustomerDepartment
        {
            get { return this._customerDepartment; }
            set
            {
                if (this._customerDepartment != value)
                {
                    this._customerDepartment = value;
                    this.RaisePropertyChanged(() => this.CustomerDepartment);
                }
            }
        }

        private string _customerPhone;
        /// <summary>
        /// Phone text is stored as given, with no normalisation, so formatting differences count as
        /// changes.
        /// </summary>
        public string CustomerPhone
        {
            get { return this._customerPhone; }
            set
            {
                if (this._customerPhone != value)
                {
                    this._customerPhone = value;
                    this.RaisePropertyChanged(() => this.CustomerPhone);
                }
            }
        }

        private string _customerReference;
        public string CustomerReference
        {
            get { return this._customerReference; }
            set
            {
                if (this._customerReference != value)
                {
                    this._customerReference = value;
                    this.RaisePropertyChanged(() => this.CustomerReference);
                }
            }
        }

        private string _customerAddressStreet;
        /// <summary>
        /// Street, location, zipcode, state and country are separate fields, each notifying under
        /// its own name.
        /// </summary>
        public string CustomerAddressStreet
        {
            get { return this._customerAddressStreet; }
            set
            {
                if (this._customerAddressStreet != value)
                {
                    this._customerAddressStreet = value;
                    this.RaisePropertyChanged(() => this.CustomerAddressStreet);
                }
            }
        }

        private string _customerAddressLocation;
        public string CustomerAddressLocation
        {
            get { return this._customerAddressLocation; }
            set
            {
                if (this._customerAddressLocation != value)
                {
                    this._customerAddressLocation = value;
                    this.RaisePropertyChanged(() => this.CustomerAddressLocation);
                }
            }
        }

        private string _customerAddressZipcode;
        public string CustomerAddressZipcode
        {
            get { return this._customerAddressZipcode; }
            set
            {
                if (this._customerAddressZipcode != value)
                {
                    this._customerAddressZipcode = value;
                    this.RaisePropertyChanged(() => this.CustomerAddressZipcode);
                }
            }
        }

        private string _customerAddressState;
        public string CustomerAddressState
        {
            get { return this._customerAddressState; }
            set
            {
                if (this._customerAddressState != value)
                {
                    this._customerAddressState = value;
                    this.RaisePropertyChanged(() => this.CustomerAddressState);
                }
            }
        }

        private string _customerCountry;
        public string CustomerCountry
        {
            get { return this._customerCountry; }
            set
            {
                if (this._customerCountry != value)
                {
                    this._customerCountry = value;
                    this.RaisePropertyChanged(() => this.CustomerCountry);
                }
            }
        }

        private string _customerContact;
        public string CustomerContact
        {
            get { return this._customerContact; }
            set
            {
                if (this._customerContact != value)
                {
                    this._customerContact = value;
                    this.RaisePropertyChanged(() => this.CustomerContact);
                }
            }
        }

        private string _customerFiscalID;
        /// <summary>
        /// Stored as given; no check digit or format validation is made here.
        /// </summary>
        public string CustomerFiscalID
        {
            get { return this._customerFiscalID; }
            set
            {
                if (this._customerFiscalID != value)
                {
                    this._customerFiscalID = value;
                    this.RaisePropertyChanged(() => this.CustomerFiscalID);
                }
            }
        }

        private string _customer2Name;
        /// <summary>
        /// The Customer2 fields repeat the Customer set for a second party, with their own storage.
        /// Changing one set never writes to the other.
        /// </summary>
        public string Customer2Name
        {
            get { return this._customer2Name; }
            set
            {
                if (this._customer2Name != value)
                {
                    this._customer2Name = value;
                    this.RaisePropertyChanged(() => this.Customer2Name);
                }
            }
        }

        private string _customer2Department;
        public string Customer2Department
        {
            get { return this._customer2Department; }
            set
            {
                if (this._customer2Department != value)
                {
                    this._customer2Department = value;
                    this.RaisePropertyChanged(() => this.Customer2Department);
                }
            }
        }

        private string _customer2Phone;
        /// <summary>
        /// Independent of CustomerPhone.
        /// </summary>
        public string Customer2Phone
        {
            get { return this._customer2Phone; }
            set
            {
                if (this._customer2Phone != value)
                {
                    this._customer2Phone = value;
                    this.RaisePropertyChanged(() => this.Customer2Phone);
                }
            }
        }

        private string _customer2Reference;
        public string Customer2Reference
        {
            get { return this._customer2Reference; }
            set
            {
                if (this._customer2Reference != value)
                {
                    this._customer2Reference = value;
                    this.RaisePropertyChanged(() => this.Customer2Reference);
                }
            }
        }

        private string _customer2AddressStreet;
        /// <summary>
        /// Second-party address parts, each with its own notification.
        /// </summary>
        public string Customer2AddressStreet
        {
            get { return this._customer2AddressStreet; }
            set
            {
                if (this._customer2AddressStreet != value)
                {
                    this._customer2AddressStreet = value;
                    this.RaisePropertyChanged(() => this.Customer2AddressStreet);
                }
            }
        }

        private string _customer2AddressLocation;
        public string Customer2AddressLocation
        {
            get { return this._customer2AddressLocation; }
            set
            {
                if (this._customer2AddressLocation != value)
                {
                    this._customer2AddressLocation = value;
                    this.RaisePropertyChanged(() => this.Customer2AddressLocation);
                }
            }
        }

        private string _customer2AddressZipcode;
        public string Customer2AddressZipcode
        {
            get { return this._customer2AddressZipcode; }
            set
            {
                if (this._customer2AddressZipcode != value)
                {
                    this._customer2AddressZipcode = value;
                    this.RaisePropertyChanged(() => this.Customer2AddressZipcode);
                }
            }
        }

        private string _customer2AddressState;
        public string Customer2AddressState
        {
            get { return this._customer2AddressState; }
            set
            {
                if (this._customer2AddressState != value)
                {
                    this._customer2AddressState = value;
                    this.RaisePropertyChanged(() => this.Customer2AddressState);
                }
            }
        }

        private string _customer2Country;
        /// <summary>
        /// Country text for the second party, separate from CustomerCountry.
        /// </summary>
        public string Customer2Country
        {
            get { return this._customer2Country; }
            set
            {
                if (this._customer2Country != value)
                {
                    this._customer2Country = value;
                    this.RaisePropertyChanged(() => this.Customer2Country);
                }
            }
        }

        private string _customer2Contact;
        /// <summary>
        /// Contact for the second party; there is no Customer2FiscalID in this set.
        /// </summary>
        public string Customer2Contact
        {
            get { return this._customer2Contact; }
            set
            {
                if (this._customer2Contact != value)
                {
                    this._customer2Contact = value;
                    this.RaisePropertyChanged(() => this.Customer2Contact);
                }
            }
        }

        private bool _mustPayShipment;
        /// <summary>
        /// Starts false until assigned.
        /// </summary>
        public bool MustPayShipment
        {
            get { return this._mustPayShipment; }
            set
            {
                if (this._mustPayShipment != value)
                {
                    this._mustPayShipment = value;
                    this.RaisePropertyChanged(() => this.MustPayShipment);
                }
            }
        }

        private string _previousFranchiseID;
        /// <summary>
        /// Stored as text; no link to AssignedFranchiseID or UpToDateFranchiseID.
        /// </summary>
        public string PreviousFranchiseID
        {
            get { return this._previousFranchiseID; }
            set
            {
                if (this._previousFranchiseID != value)
                {
                    this._previousFranchiseID = value;
                    this.RaisePropertyChanged(() => this.PreviousFranchiseID);
                }
            }
        }

        private string _finalState;
        /// <summary>
        /// Text that is separate from the CurrentState and UpToDateState enums; setting one does
        /// not change the others.
        /// </summary>
        public string FinalState
        {
            get { return this._finalState; }
            set
            {
                if (this._finalState != value)
                {
                    this._finalState = value;
                    this.RaisePropertyChanged(() => this.FinalState);
                }
            }
        }

        private string _notes;
        /// <summary>
        /// General notes, separate from PickingNotes and DeliveryNotes.
        /// </summary>
        public string Notes
        {
            get { return this._notes; }
            set
            {
                if (this._notes != value)
                {
                    this._notes = value;
                    this.RaisePropertyChanged(() => this.Notes);
                }
            }
        }

        private byte[] _rowVersion;
        /// <summary>
        /// Starts as the one-byte array from the constructor. Assigning null is a change that
        /// notifies and leaves the property null.
        /// </summary>
        public byte[] RowVersion
        {
            get { return this._rowVersion; }
            set
            {
                // Arrays are compared by reference, so assigning a different array with the same
                // bytes still counts as a change and raises the notification.
                if (this._rowVersion != value)
                {
                    this._rowVersion = value;
                    this.RaisePropertyChanged(() => this.RowVersion);
                }
            }
        }

        private string _obligatoryFields;
        /// <summary>
        /// Kept as raw text; this class never splits or reads it.
        /// </summary>
        public string ObligatoryFields
        {
            get { return this._obligatoryFields; }
            set
            {
                if (this._obligatoryFields != value)
                {
                    this._obligatoryFields = value;
                    this.RaisePropertyChanged(() => this.ObligatoryFields);
                }
            }
        }


        private string _signTypesAllowed;
        /// <summary>
        /// Free text, like ObligatoryFields and AllowedFields.
        /// </summary>
        public string SignTypesAllowed
        {
            get { return this._signTypesAllowed; }
            set
            {
                if (this._signTypesAllowed != value)
                {
                    this._signTypesAllowed = value;
                    // The name is passed as a literal string rather than an expression, so
                    // renaming this property without updating the string leaves bindings listening
                    // for the old name.
                    this.RaisePropertyChanged("SignTypesAllowed");
                }
            }
        }

        private string _docAdmissionDate;
        /// <summary>
        /// A date kept as text, with no parsing here and no fixed format.
        /// </summary>
        public string DocAdmissionDate
        {
            get { return this._docAdmissionDate; }
            set
            {
                if (this._docAdmissionDate != value)
                {
                    this._docAdmissionDate = value;
                    this.RaisePropertyChanged(() => this.DocAdmissionDate);
                }
            }
        }

        private int _docNumberOfPages;
        /// <summary>
        /// Page count with no range check; 0 is the default until set.
        /// </summary>
        public int DocNumberOfPages
        {
            get { return this._docNumberOfPages; }
            set
            {
                if (this._docNumberOfPages != value)
                {
                    this._docNumberOfPages = value;
                    this.RaisePropertyChanged(() => this.DocNumberOfPages);
                }
            }
        }

        private string _volumes;
        /// <summary>
        /// Setting this text raises only Volumes; VolumesList does not change.
        /// </summary>
        public string Volumes
        {
            get { return this._volumes; }
            set
            {
                if (this._volumes != value)
                {
                    this._volumes = value;
                    this.RaisePropertyChanged(() => this.Volumes);
                }
            }
        }

        private string _upToDateFranchiseID;
        /// <summary>
        /// Written in two ways: directly, or through the AssignedFranchiseID setter. Only the
        /// second way also moves the assigned value.
        /// </summary>
        public string UpToDateFranchiseID
        {
            get { return this._upToDateFranchiseID; }
            set
            {
                if (this._upToDateFranchiseID != value)
                {
                    this._upToDateFranchiseID = value;
                    this.RaisePropertyChanged(() => this.UpToDateFranchiseID);
                }
            }
        }

        private string _upToDateMessengerID;
        /// <summary>
        /// Written directly or by the AssignedMessengerID setter. A direct write leaves
        /// AssignedMessengerID unchanged.
        /// </summary>
        public string UpToDateMessengerID
        {
            get { return this._upToDateMessengerID; }
            set
            {
                if (this._upToDateMessengerID != value)
                {
                    this._upToDateMessengerID = value;
                    this.RaisePropertyChanged(() => this.UpToDateMessengerID);
                }
            }
        }

        private PelviDor.Mobile.Business.Entities.Operation.ServiceStateTypeEnum _upToDateState;
        /// <summary>
        /// Also set by the CurrentState setter. When it gets CurrentState's new value, its
        /// notification fires before the one for CurrentState.
        /// </summary>
        public PelviDor.Mobile.Business.Entities.Operation.ServiceStateTypeEnum UpToDateState
        {
            get { return this._upToDateState; }
            set
            {
                if (this._upToDateState != value)
                {
                    this._upToDateState = value;
                    this.RaisePropertyChanged(() => this.UpToDateState);
                }
            }
        }

        private int _upToDateDeliveredVolumes;
        /// <summary>
        /// Also written by the DeliveredVolumes setter; a direct write makes the two counts differ
        /// until DeliveredVolumes next changes.
        /// </summary>
        public int UpToDateDeliveredVolumes
        {
            get { return this._upToDateDeliveredVolumes; }
            set
            {
                if (this._upToDateDeliveredVolumes != value)
                {
                    this._upToDateDeliveredVolumes = value;
                    this.RaisePropertyChanged(() => this.UpToDateDeliveredVolumes);
                }
            }
        }

        private LastChangeSourceEnum _lastChangeSource;
        /// <summary>
        /// The constructor assigns this through the property, so the compare-and-notify logic
        /// applies there too. Other code sets it later when a change comes from somewhere else.
        /// </summary>
        public LastChangeSourceEnum LastChangeSource
        {
            get { return this._lastChangeSource; }
            set
            {
                if (this._lastChangeSource != value)
                {
                    this._lastChangeSource = value;
                    this.RaisePropertyChanged(() => this.LastChangeSource);
                }
            }
        }

        private string _returnServiceCode;
        /// <summary>
        /// Return service code kept as text.
        /// </summary>
        public string ReturnServiceCode
        {
            get { return this._returnServiceCode; }
            set
            {
                if (this._returnServiceCode != value)
                {
                    this._returnServiceCode = value;
                    this.RaisePropertyChanged(() => this.ReturnServiceCode);
                }
            }
        }

        private string _allowedFields;
        /// <summary>
        /// Raw text like ObligatoryFields; not split or parsed here.
        /// </summary>
        public string AllowedFields
        {
            get { return this._allowedFields; }
            set
            {
                if (this._allowedFields != value)
                {
                    this._allowedFields = value;
                    this.RaisePropertyChanged(() => this.AllowedFields);
                }
            }
        }

        private string _thirdPartyLocation;
        /// <summary>
        /// The third-party location and name are set on their own and are not tied to either
        /// customer set.
        /// </summary>
        public string ThirdPartyLocation
        {
            get { return this._thirdPartyLocation; }
            set
            {
                if (this._thirdPartyLocation != value)
                {
                    this._thirdPartyLocation = value;
                    this.RaisePropertyChanged(() => this.ThirdPartyLocation);
                }
            }
        }

        private string _thirdPartyCustomerName;
        public string ThirdPartyCustomerName
        {
            get { return this._thirdPartyCustomerName; }
            set
            {
                if (this._thirdPartyCustomerName != value)
                {
                    this._thirdPartyCustomerName = value;
                    this.RaisePropertyChanged(() => this.ThirdPartyCustomerName);
                }
            }
        }

        private string _g3Code;
        /// <summary>
        /// Code stored as given; OperationType keeps a field with the same name, and nothing links
        /// the two.
        /// </summary>
        public string G3Code
        {
            get { return this._g3Code; }
            set
            {
                if (this._g3Code != value)
                {
                    this._g3Code = value;
                    this.RaisePropertyChanged(() => this.G3Code);
                }
            }
        }

        private string _email;
        /// <summary>
        /// Stored without any format check.
        /// </summary>
        public string Email
        {
            get { return this._email; }
            set
            {
                if (this._email != value)
                {
                    this._email = value;
                    this.RaisePropertyChanged(() => this.Email);
                }
            }
        }

        private DateTime _lastChangeTimeForPlannedRoute;
        /// <summary>
        /// A DateTime with the usual rule: values with equal ticks raise nothing, whatever their
        /// Kind.
        /// </summary>
        public DateTime LastChangeTimeForPlannedRoute
        {
            get { return this._lastChangeTimeForPlannedRoute; }
            set
            {
                if (this._lastChangeTimeForPlannedRoute != value)
                {
                    this._lastChangeTimeForPlannedRoute = value;
                    this.RaisePropertyChanged(() => this.LastChangeTimeForPlannedRoute);
                }
            }
        }


        /// <summary>
        /// Assigning this property keeps UpToDateFranchiseID in step with it. See the setter.
        /// </summary>
        private string _assignedFranchiseID;
        /// <summary>
        /// FranchiseID asignada al servicio
        /// </summary>
        public string AssignedFranchiseID
        {
            // Returns only the assigned value. The UpToDate partner can hold something different
            // once it has been written directly.
            get { return this._assignedFranchiseID; }
            set
            {
                if (this._assignedFranchiseID != value)
                {
                    // Starting with both values null, assigning "F" stores "F" here and in
                    // UpToDateFranchiseID. The UpToDateFranchiseID notification fires during that
                    // copy, before the one for AssignedFranchiseID.
                    this._assignedFranchiseID = value;
                    // Every real change to the assignment overwrites UpToDateFranchiseID, and
                    // UpToDateFranchiseID raises its own notification before AssignedFranchiseID
                    // does. Setting UpToDateFranchiseID directly never changes
                    // AssignedFranchiseID. Assigning the value AssignedFranchiseID already holds
                    // does not bring back an UpToDate value that has since drifted.
                    this.UpToDateFranchiseID = value;
                    // Raised last, so handlers for AssignedFranchiseID already see the updated
                    // UpToDateFranchiseID.
                    this.RaisePropertyChanged(() => this.AssignedFranchiseID);
                }
            }
        }

        private string _assignedMessengerID;
        /// <summary>
        /// MessengerID asignado al servicio
        /// </summary>
        public string AssignedMessengerID
        {
            get { return this._assignedMessengerID; }
            set
            {
                if (this._assignedMessengerID != value)
                {
                    // With both messenger values null, assigning "M" stores "M" in both and raises
                    // UpToDateMessengerID first and AssignedMessengerID second.
                    this._assignedMessengerID = value;
                    // Same mirroring as the franchise: a changed messenger also overwrites
                    // UpToDateMessengerID, whose notification fires first. A repeated assignment
                    // of the current value leaves a diverged UpToDateMessengerID as it is.
                    this.UpToDateMessengerID = value;
                    this.RaisePropertyChanged(() => this.AssignedMessengerID);
                }
            }
        }

        private int _deliveredVolumes;

        /// <summary>
        /// The field is updated before the copy, so the mirror reads the new count from
        /// _deliveredVolumes.
        /// </summary>
        public int DeliveredVolumes
        {
            get { return this._deliveredVolumes; }
            set
            {
                if (this._deliveredVolumes != value)
                {
                    this._deliveredVolumes = value;
                    // The delivered count is copied into UpToDateDeliveredVolumes only when it
                    // actually changes. For example, with UpToDateDeliveredVolumes moved to 3 and
                    // DeliveredVolumes still 2, assigning 2 again leaves UpToDateDeliveredVolumes
                    // at 3.
                    this.UpToDateDeliveredVolumes = this._deliveredVolumes;
                    // Raised after the mirror, so at this point UpToDateDeliveredVolumes already
                    // matches the new count.
                    this.RaisePropertyChanged(() => this.DeliveredVolumes);
                }
            }
        }

        /// <summary>
        /// The field is declared with the short enum name and the property with the fully qualified
        /// one. Both refer to the same ServiceStateTypeEnum.
        /// </summary>
        private ServiceStateTypeEnum _currentState;

        /// <summary>
        /// Assigning a state equal to the stored one returns early and leaves UpToDateState as it
        /// is, even if that value has been changed since.
        /// </summary>
        public PelviDor.Mobile.Business.Entities.Operation.ServiceStateTypeEnum CurrentState
        {
            get { return this._currentState; }
            set
            {
                if (this._currentState != value)
                {
                    this._currentState = value;
                    // The state is mirrored into UpToDateState only on a real change, with the
                    // same one-way rule: writing UpToDateState never alters CurrentState.
                    this.UpToDateState = value;
                    // Raised after UpToDateState has been updated, so handlers see both states in
                    // agreement.
                    this.RaisePropertyChanged(() => this.CurrentState);
                }
            }
        }


        /// <summary>
        /// Null by default, and in that case the getter returns the field as it is.
        /// </summary>
        private DateTime? _completedTime;
        /// <summary>
        /// Hora real de finalización del servicio
        /// </summary>
        public DateTime? CompletedTime
        {
            get
            {
                // DateTime.MinValue is treated as "not completed" and reported as null. The setter
                // still stores MinValue, so switching between MinValue and null raises
                // CompletedTime while the getter keeps returning null.
                if (_completedTime == DateTime.MinValue)
                {
                    return null;
                }

                return this._completedTime;
            }
            set
            {
                // This comparison uses the stored field, not the getter. Going from null to
                // DateTime.MinValue therefore counts as a change and notifies, even though the
                // getter returns null both before and after.
                if (this._completedTime != value)
                {
                    this._completedTime = value;
                    this.RaisePropertyChanged(() => this.CompletedTime);
                }
            }
        }

        /// <summary>
        /// Null until first assigned, and in that state VolumesList is still the empty list from
        /// its initializer.
        /// </summary>
        private string _upToDateVolumes;
        /// <summary>
        /// Starts as an empty list, so VolumesList is non-null even before UpToDateVolumes is ever
        /// set.
        /// </summary>
        private List<Volume> _volumesList = new List<Volume>();

        /// <summary>
        /// Holds the current parcel list as JSON. Assigning it reparses VolumesList, so it should
        /// be set only with the whole, up-to-date list text.
        /// </summary>
        public string UpToDateVolumes
        {
            get { return this._upToDateVolumes; }
            set
            {
                // Reassigning identical JSON text is not a change, so it does not reparse, and
                // items added to VolumesList by hand survive it.
                if (this._upToDateVolumes != value)
                {
                    this._upToDateVolumes = value;
                    // Raised before the parse, so a handler for UpToDateVolumes that reads
                    // VolumesList still gets the previous list.
                    this.RaisePropertyChanged(() => this.UpToDateVolumes);
                    // The converter is resolved from the MvvmCross IoC container on every change,
                    // so the container must be set up before any code assigns this property,
                    // including deserializers and tests. Otherwise this line throws after the
                    // field has already changed and the notification has already been raised.
                    var converter = Mvx.IoCProvider.Resolve<MvvmCross.Base.IMvxJsonConverter>();

                    // A null string is passed on as an empty one, and a null result becomes an
                    // empty list, so VolumesList is never null after a change. If the JSON is
                    // malformed and the converter throws, _upToDateVolumes already holds the new
                    // text while _volumesList keeps the previous parse, and VolumesList is not
                    // notified.
                    this._volumesList = converter.DeserializeObject<List<Volume>>(this._upToDateVolumes ?? "") ?? new List<Volume>();
                    // A new list instance replaces the old one here, so code that kept a reference
                    // to the previous VolumesList keeps the old items.
                    this.RaisePropertyChanged(() => this.VolumesList);
                }
            }
        }
        /// <summary>
        /// Read-only view of the list parsed from UpToDateVolumes. It returns the same list
        /// instance, so items added or removed here are not written back to the JSON string, and
        /// the next change to UpToDateVolumes replaces them. The Volumes property is a separate
        /// string and is never parsed into this list.
        /// </summary>
        public List<Volume> VolumesList
        {
            // Returns the field directly, with no copy and no fresh parse.
            get { return this._volumesList; }
        }

        private string _assistant;

        /// <summary>
        /// Stored as text; this class never reads it together with any AssistantActionEnum value.
        /// </summary>
        public string Assistant
        {
            get { return this._assistant; }
            set
            {
                if (this._assistant != value)
                {
                    this._assistant = value;
                    this.RaisePropertyChanged(() => this.Assistant);
                }
            }
        }

        private int _completionTries;

        /// <summary>
        /// Starting from 0, assigning 1 makes UpToDateCompletionTries 1. If UpToDateCompletionTries
        /// is then set to 5, assigning 1 again changes nothing, while assigning 2 moves both to 2.
        /// </summary>
        public int CompletionTries
        {
            get { return this._completionTries; }
            set
            {
                if (this._completionTries != value)
                {
                    this._completionTries = value;
                    // The tries count is mirrored into UpToDateCompletionTries only on a real
                    // change. Writing UpToDateCompletionTries directly never updates this
                    // property.
                    this.UpToDateCompletionTries = this._completionTries;
                    // Raised after the mirror, in the same order as the other paired setters.
                    this.RaisePropertyChanged(() => this.CompletionTries);
                }
            }
        }

        private int _upToDateCompletionTries;

        /// <summary>
        /// Written directly, or by the CompletionTries setter on each real change.
        /// </summary>
        public int UpToDateCompletionTries
        {
            get { return this._upToDateCompletionTries; }
            set
            {
                if (this._upToDateCompletionTries != value)
                {
                    this._upToDateCompletionTries = value;
                    this.RaisePropertyChanged(() => this.UpToDateCompletionTries);
                }
            }
        }

        private string _lastChangeSourceFranchise;

        /// <summary>
        /// Kept apart from LastChangeSource and LastChangeSourceUser; the three are set
        /// independently.
        /// </summary>
        public string LastChangeSourceFranchise
        {
            get { return this._lastChangeSourceFranchise; }
            set
            {
                if (this._lastChangeSourceFranchise != value)
                {
                    this._lastChangeSourceFranchise = value;
                    this.RaisePropertyChanged(() => this.LastChangeSourceFranchise);
                }
            }
        }

        /// <summary>
        /// The backing field's spelling differs from the property name. The notification uses the
        /// property, so bindings go by LastChangeSourceUser.
        /// </summary>
        private string _lastChangeSourceUser;

        public string LastChangeSourceUser
        {
            get { return this._lastChangeSourceUser; }
            set
            {
                if (this._lastChangeSourceUser != value)
                {
                    this._lastChangeSourceUser = value;
                    this.RaisePropertyChanged(() => this.LastChangeSourceUser);
                }
            }
        }


        private bool _isUnread;

        /// <summary>
        /// Defaults to false, so a new record counts as read until this is set.
        /// </summary>
        public bool IsUnread
        {
            get { return this._isUnread; }
            set
            {
                if (this._isUnread != value)
                {
                    this._isUnread = value;
                    this.RaisePropertyChanged(() => this.IsUnread);
                }
            }
        }

        private int _order;

        /// <summary>
        /// Sort position with no range or uniqueness check; several records can hold the same
        /// Order.
        /// </summary>
        public int Order
        {
            get { return this._order; }
            set
            {
                if (this._order != value)
                {
                    this._order = value;
                    this.RaisePropertyChanged(() => this.Order);
                }
            }
        }

        private string _timeLimitStart;

        /// <summary>
        /// Start-time text for the first limit, kept apart from TimeLimit and not parsed here.
        /// </summary>
        public string TimeLimitStart
        {
            get => this._timeLimitStart;
            set
            {
                if (this._timeLimitStart != value)
                {
                    this._timeLimitStart = value;
                    this.RaisePropertyChanged(() => this.TimeLimitStart);
                }
            }

        }
        private string _timeLimit2Start;

        /// <summary>
        /// Second start-time text, independent of TimeLimitStart.
        /// </summary>
        public string TimeLimit2Start
        {
            get => this._timeLimit2Start;
            set
            {
                if (this._timeLimit2Start != value)
                {
                    this._timeLimit2Start = value;
                    this.RaisePropertyChanged(() => this.TimeLimit2Start);
                }
            }

        }

        private DateTime? _timeSlot1FromPicking;
        /// <summary>
        /// The picking slots from here on are a separate set from TimeSlot1From and its siblings.
        /// Writing one set never changes the other.
        /// </summary>
        public DateTime? TimeSlot1FromPicking
        {
            get { return this._timeSlot1FromPicking; }
            set
            {
                if (this._timeSlot1FromPicking != value)
                {
                    this._timeSlot1FromPicking = value;
                    this.RaisePropertyChanged(() => this.TimeSlot1FromPicking);
                }
            }
        }

        private DateTime? _timeSlot1ToPicking;
        /// <summary>
        /// As with the delivery slots, nothing checks the order of the From and To ends.
        /// </summary>
        public DateTime? TimeSlot1ToPicking
        {
            get { return this._timeSlot1ToPicking; }
            set
            {
                if (this._timeSlot1ToPicking != value)
                {
                    this._timeSlot1ToPicking = value;
                    this.RaisePropertyChanged(() => this.TimeSlot1ToPicking);
                }
            }
        }

        private DateTime? _timeSlot2FromPicking;
        /// <summary>
        /// Second picking slot, with its own storage and notifications.
        /// </summary>
        public DateTime? TimeSlot2FromPicking
        {
            get { return this._timeSlot2FromPicking; }
            set
            {
                if (this._timeSlot2FromPicking != value)
                {
                    this._timeSlot2FromPicking = value;
                    this.RaisePropertyChanged(() => this.TimeSlot2FromPicking);
                }
            }
        }

        private DateTime? _timeSlot2ToPicking;
        /// <summary>
        /// Null until set; switching between null and a value raises the notification.
        /// </summary>
        public DateTime? TimeSlot2ToPicking
        {
            get { return this._timeSlot2ToPicking; }
            set
            {
                if (this._timeSlot2ToPicking != value)
                {
                    this._timeSlot2ToPicking = value;
                    this.RaisePropertyChanged(() => this.TimeSlot2ToPicking);
                }
            }
        }

        /// <summary>
        /// 	Coordenadas de servicio
        /// </summary>
        private double? _latitud;

        /// <summary>
        /// Latitude and longitude are nullable and are set independently. See HasGpsLocation for
        /// when a position counts as known.
        /// </summary>
        public double? Latitud
        {
            get { return this._latitud; }
            set
            {
                // Lifted comparison of double?: 0.0 and -0.0 are equal and raise nothing, while
                // NaN never equals itself, so assigning NaN again raises the notification each
                // time.
                if (_latitud != value)
                {
                    _latitud = value;
                    this.RaisePropertyChanged(() => this.Latitud);
                }
            }
        }

        private double? _longitud;

        /// <summary>
        /// Set apart from Latitud, so for a while one coordinate can be present without the other.
        /// </summary>
        public double? Longitud
        {
            get { return this._longitud; }
            set
            {
                if (_longitud != value)
                {
                    _longitud = value;
                    this.RaisePropertyChanged(() => this.Longitud);
                }
            }
        }

        /// <summary>
        /// True only when both coordinates are present. A value of 0 counts as present, because
        /// only null is tested.
        /// </summary>
        public bool HasGpsLocation
        {
            // Computed on each read from the two coordinates. Neither coordinate setter raises a
            // notification for HasGpsLocation, so a binding to it refreshes only if it is notified
            // by some other code.
            get
            {
                // A latitude with no longitude, or a longitude with no latitude, reports no GPS
                // location.
                if (this.Latitud != null)
                {
                    // With Latitud 0.0 and Longitud 0.0 this returns true.
                    return (this.Longitud != null);
                }
                return false;
            }
        }

        /// <summary>
        /// The auto-properties below raise no PropertyChanged, so bindings on them do not refresh
        /// when they are changed.
        /// </summary>
        public bool HasCreatedGeofenceMO { get; set; }

        /// <summary>
        /// A plain flag with no link to HasCreatedGeofenceMO; each auto-property is set on its own.
        /// </summary>
        public bool HasGeofence { get; set; }

        /// <summary>
        /// Default false until a caller sets it.
        /// </summary>
        public bool IsObtainedOnline { get; set; }

        /// <summary>
        /// Belongs to this record only; nothing here copies it to or from an OperationExecution.
        /// </summary>
        public bool DoNotWantOffers { get; set; }

        /// <summary>
        /// The point code and its type are separate strings and can be set independently, so one
        /// can be present without the other.
        /// </summary>
        public string DeliveryPointCode { get; set; }
        public string DeliveryPointCodeType { get; set; }

        /// <summary>
        /// The picking point pair works like the delivery point pair and has no link to it.
        /// </summary>
        public string PickingPointCode { get; set; }
        public string PickingPointCodeType { get; set; }

        /// <summary>
        /// Kept apart from CustomerFiscalID; neither one is copied into the other.
        /// </summary>
        public string CustomerFiscalIdPicking { get; set; }
        #endregion Properties
    }

    #endregion ServiceEntity
}
