/*
 * Holds the data of one service record as a change-notifying model. The class attributes link it
 * to ServiceEntity and set type, format, name and parser options on some properties. Most
 * properties pair a private backing field with a setter that stores a new value and raises a
 * property-changed notification, but only when the value differs from the stored one. A group of
 * auto-properties near the end stores values with no notification. The class has no methods, so
 * callers can set the properties in any order.
 */
using JalvaNex.Libraries.Core.Models;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// The attribute names ServiceEntity as this model's entity type. The SyncProperty attributes
    /// below add per-property options on top of that link: a target type, a date format, a target
    /// name, a parser, or Ignore.
    /// </summary>
    [SyncEntity(EntityType = typeof(ServiceEntity))]
    public class ServiceDetails : Model
    {
        /// <summary>
        /// Backing fields for the notifying properties. Within this class each one is read and
        /// written only through its property's accessors, so writing a field directly would change
        /// the value without any notification.
        /// </summary>
        private string _number;
        private string _parentService;
        private string _assignedFranchiseID;
        private string _assignedMessengerID;
        /// <summary>
        /// _dueOn and _createdOn are non-nullable, so they hold DateTime.MinValue until assigned
        /// and cannot show that no value is present. The nullable date fields below can show this
        /// with null.
        /// </summary>
        private DateTime _dueOn;
        private DateTime _createdOn;
        private string _customerReference;
        private string _customerAddressZipcode;
        private string _customerAddressLocation;
        private string _customerAddressState;
        private string _customerAddressStreet;
        private string _customerName;
        private string _customerPhone;
        private string _customerDepartment;
        private string _customerContact;
        private string _pickingNotes;
        /// <summary>
        /// These nullable time-slot fields stay null until set. A null slot compares unequal to any
        /// real DateTime, so the first assignment always raises a notification.
        /// </summary>
        private Nullable<DateTime> _timeSlot1From;
        private Nullable<DateTime> _timeSlot1To;
        private Nullable<DateTime> _timeSlot2From;
        private Nullable<DateTime> _timeSlot2To;
        private Nullable<DateTime> _timeSlot1FromPicking;
        private Nullable<DateTime> _timeSlot1ToPicking;
        private Nullable<DateTime> _timeSlot2FromPicking;
        private Nullable<DateTime> _timeSlot2ToPicking;
        private Nullable<DateTime> _timeLimit;
        private string _customer2Name;
        /// <summary>
        /// The volume count is a plain int that defaults to 0, while the delivered count is
        /// nullable, so a null delivered count is distinct from a delivered count of zero.
        /// </summary>
        private int _numberOfVolumes;
        private Nullable<int> _deliveredVolumes;
        private double _weight;
        private Nullable<int> _score;
        private Nullable<double> _serviceAmount;
        private Nullable<double> _serviceReimbrusrsement;
        private Nullable<double> _serviceAmountPaid;
        private Guid _recordUID;
        private int _scoreCredit;
        private string _commitionType;
        private string _reimbursementType;
        private string _serviceCode;
        private string _serviceTypeCode;
        private string _currentState;
        private string _collectType;
        private string _customer2AddressZipcode;
        private string _customer2AddressLocation;
        private string _customer2AddressState;
        private string _customer2AddressStreet;
        private string _customer2Phone;
        private string _deliveryNotes;
        private Nullable<double> _sourceAmountWithoutCommition;
        private Nullable<double> _sourceAmount;
        private string _relatedPickingSrvNr;
        private string _subscriberNumber;
        private string _customerFiscalID;
        /// <summary>
        /// _mustPayShipment has three states: null, true and false. Going from null to false counts
        /// as a change.
        /// </summary>
        private Nullable<bool> _mustPayShipment;
        private string _previousFranchiseID;
        private int _serviceType;
        private string _otherManagement;
        private string _confirmOperation;
        private string _mustPickReturn;
        private string _envelopeNumber;
        private string _finalState;
        private string _notes;
        private string _obligatoryFields;
        private string _signTypesAllowed;
        private Nullable<DateTime> _docAdmissionDate;
        private Nullable<int> _docNumberOfPages;
        /// <summary>
        /// _rowVersion holds a list reference, not a value, so it is compared by reference in its
        /// setter.
        /// </summary>
        private List<byte> _rowVersion;
        private string _lastChangeSource;
        private string _volumes;
        private string _returnServiceCode;
        private string _allowedFields;
        private string _assistant;
        private Nullable<int> _completionTries;
        private string _lastChangeSourceFranchise;
        private string _lastChangeSourceUser;
        private string _customer2Contact;
        private Nullable<DateTime> _timeLimitStart;
        private Nullable<DateTime> _timeLimit2Start;
        private string _thirdPartyCustomerName;
        private string _thirdPartyLocation;
        private string _email;

        /// <summary>
        /// Shared setter pattern: compare, assign, then notify. The field is assigned before
        /// RaisePropertyChanged runs, so a handler that reads the property sees the new value. The
        /// lambda refers to the property itself rather than a string, so the compiler checks the
        /// name and a rename keeps it in step. Strings compare by ordinal content here, so
        /// assigning an equal string raises nothing.
        /// </summary>
        public string Number { get => _number; set { if (_number != value) { _number = value; this.RaisePropertyChanged(() => Number); } } }
        public string ParentService { get => _parentService; set { if (_parentService != value) { _parentService = value; this.RaisePropertyChanged(() => ParentService); } } }
        public string AssignedFranchiseID { get => _assignedFranchiseID; set { if (_assignedFranchiseID != value) { _assignedFranchiseID = value; this.RaisePropertyChanged(() => AssignedFranchiseID); } } }
        public string AssignedMessengerID { get => _assignedMessengerID; set { if (_assignedMessengerID != value) { _assignedMessengerID = value; this.RaisePropertyChanged(() => AssignedMessengerID); } } }
        /// <summary>
        /// DueOn is a non-nullable DateTime and equality includes ticks. A value that differs only
        /// by milliseconds still counts as a change and raises the event.
        /// </summary>
        public DateTime DueOn { get => _dueOn; set { if (_dueOn != value) { _dueOn = value; this.RaisePropertyChanged(() => DueOn); } } }
        public DateTime CreatedOn { get => _createdOn; set { if (_createdOn != value) { _createdOn = value; this.RaisePropertyChanged(() => CreatedOn); } } }
        public string CustomerReference { get => _customerReference; set { if (_customerReference != value) { _customerReference = value; this.RaisePropertyChanged(() => CustomerReference); } } }
        public string CustomerAddressZipcode { get => _customerAddressZipcode; set { if (_customerAddressZipcode != value) { _customerAddressZipcode = value; this.RaisePropertyChanged(() => CustomerAddressZipcode); } } }
        public string CustomerAddressLocation { get => _customerAddressLocation; set { if (_customerAddressLocation != value) { _customerAddressLocation = value; this.RaisePropertyChanged(() => CustomerAddressLocation); } } }
        public string CustomerAddressState { get => _customerAddressState; set { if (_customerAddressState != value) { _customerAddressState = value; this.RaisePropertyChanged(() => CustomerAddressState); } } }
        public string CustomerAddressStreet { get => _customerAddressStreet; set { if (_customerAddressStreet != value) { _customerAddressStreet = value; this.RaisePropertyChanged(() => CustomerAddressStreet); } } }
        public string CustomerName { get => _customerName; set { if (_customerName != value) { _customerName = value; this.RaisePropertyChanged(() => CustomerName); } } }
        public string CustomerPhone { get => _customerPhone; set { if (_customerPhone != value) { _customerPhone = value; this.RaisePropertyChanged(() => CustomerPhone); } } }
        public string CustomerDepartment { get => _customerDepartment; set { if (_customerDepartment != value) { _customerDepartment = value; this.RaisePropertyChanged(() => CustomerDepartment); } } }
        public string CustomerContact { get => _customerContact; set { if (_customerContact != value) { _customerContact = value; this.RaisePropertyChanged(() => CustomerContact); } } }
        public string PickingNotes { get => _pickingNotes; set { if (_pickingNotes != value) { _pickingNotes = value; this.RaisePropertyChanged(() => PickingNotes); } } }
        /// <summary>
        /// For Nullable&lt;DateTime&gt;, != is lifted. Two nulls are equal and raise nothing, a
        /// null and a value are unequal, and two values compare as DateTime equality.
        /// </summary>
        public Nullable<DateTime> TimeSlot1From { get => _timeSlot1From; set { if (_timeSlot1From != value) { _timeSlot1From = value; this.RaisePropertyChanged(() => TimeSlot1From); } } }
        public Nullable<DateTime> TimeSlot1To { get => _timeSlot1To; set { if (_timeSlot1To != value) { _timeSlot1To = value; this.RaisePropertyChanged(() => TimeSlot1To); } } }
        public Nullable<DateTime> TimeSlot2From { get => _timeSlot2From; set { if (_timeSlot2From != value) { _timeSlot2From = value; this.RaisePropertyChanged(() => TimeSlot2From); } } }
        public Nullable<DateTime> TimeSlot2To { get => _timeSlot2To; set { if (_timeSlot2To != value) { _timeSlot2To = value; this.RaisePropertyChanged(() => TimeSlot2To); } } }
        /// <summary>
        /// These picking time slots mirror TimeSlot1From through TimeSlot2To but have their own
        /// fields and notifications. Setting one group never touches the other.
        /// </summary>
        public Nullable<DateTime> TimeSlot1FromPicking { get => _timeSlot1FromPicking; set { if (_timeSlot1FromPicking != value) { _timeSlot1FromPicking = value; this.RaisePropertyChanged(() => TimeSlot1FromPicking); } } }
        public Nullable<DateTime> TimeSlot1ToPicking { get => _timeSlot1ToPicking; set { if (_timeSlot1ToPicking != value) { _timeSlot1ToPicking = value; this.RaisePropertyChanged(() => TimeSlot1ToPicking); } } }
        public Nullable<DateTime> TimeSlot2FromPicking { get => _timeSlot2FromPicking; set { if (_timeSlot2FromPicking != value) { _timeSlot2FromPicking = value; this.RaisePropertyChanged(() => TimeSlot2FromPicking); } } }
        public Nullable<DateTime> TimeSlot2ToPicking { get => _timeSlot2ToPicking; set { if (_timeSlot2ToPicking != value) { _timeSlot2ToPicking = value; this.RaisePropertyChanged(() => TimeSlot2ToPicking); } } }
        /// <summary>
        /// TimeLimit declares a string target type with the custom pattern "yyyyMMdd HHmm". That
        /// pattern is a four-digit year, two-digit month and day, a space, then a 24-hour hour and
        /// minute. It has no seconds field, so seconds and smaller units do not appear in text
        /// built from it.
        /// </summary>
        [SyncProperty(TargetPropertyType=typeof(string), TargetPropertyFormat = "yyyyMMdd HHmm")]
        public Nullable<DateTime> TimeLimit { get => _timeLimit; set { if (_timeLimit != value) { _timeLimit = value; this.RaisePropertyChanged(() => TimeLimit); } } }
        public string Customer2Name { get => _customer2Name; set { if (_customer2Name != value) { _customer2Name = value; this.RaisePropertyChanged(() => Customer2Name); } } }
        /// <summary>
        /// NumberOfVolumes is non-nullable and starts at 0. Setting 0 on a new instance raises no
        /// notification because the value is unchanged.
        /// </summary>
        public int NumberOfVolumes { get => _numberOfVolumes; set { if (_numberOfVolumes != value) { _numberOfVolumes = value; this.RaisePropertyChanged(() => NumberOfVolumes); } } }
        public Nullable<int> DeliveredVolumes { get => _deliveredVolumes; set { if (_deliveredVolumes != value) { _deliveredVolumes = value; this.RaisePropertyChanged(() => DeliveredVolumes); } } }
        /// <summary>
        /// Weight is stored as a double but declares decimal as its target type. Note that the
        /// comparison in the setter is on double values: a NaN weight is unequal to itself, so
        /// assigning NaN raises the event every time.
        /// </summary>
        [SyncProperty(TargetPropertyType = typeof(decimal))]
        public double Weight { get => _weight; set { if (_weight != value) { _weight = value; this.RaisePropertyChanged(() => Weight); } } }
        public Nullable<int> Score { get => _score; set { if (_score != value) { _score = value; this.RaisePropertyChanged(() => Score); } } }
        /// <summary>
        /// Like the other amounts below, ServiceAmount is a nullable double with a decimal target
        /// type. Null stays distinct from 0, and null-to-0 counts as a change.
        /// </summary>
        [SyncProperty(TargetPropertyType = typeof(decimal))]
        public Nullable<double> ServiceAmount { get => _serviceAmount; set { if (_serviceAmount != value) { _serviceAmount = value; this.RaisePropertyChanged(() => ServiceAmount); } } }
        /// <summary>
        /// TargetPropertyName gives a target name spelled differently from this property's own
        /// name. Renaming this property does not change that mapped name, and the attribute string
        /// must be edited on its own.
        /// </summary>
        [SyncProperty(TargetPropertyName = "ServiceReimbursement", TargetPropertyType = typeof(decimal))]
        public Nullable<double> ServiceReimbrusrsement { get => _serviceReimbrusrsement; set { if (_serviceReimbrusrsement != value) { _serviceReimbrusrsement = value; this.RaisePropertyChanged(() => ServiceReimbrusrsement); } } }
        [SyncProperty(TargetPropertyType = typeof(decimal))]
        public Nullable<double> ServiceAmountPaid { get => _serviceAmountPaid; set { if (_serviceAmountPaid != value) { _serviceAmountPaid = value; this.RaisePropertyChanged(() => ServiceAmountPaid); } } }
        /// <summary>
        /// RecordUID is a non-nullable Guid compared by value. Assigning a new Guid with the same
        /// value raises nothing.
        /// </summary>
        public Guid RecordUID { get => _recordUID; set { if (_recordUID != value) { _recordUID = value; this.RaisePropertyChanged(() => RecordUID); } } }
        public int ScoreCredit { get => _scoreCredit; set { if (_scoreCredit != value) { _scoreCredit = value; this.RaisePropertyChanged(() => ScoreCredit); } } }

        /// <summary>
        /// CommitionType is a string whose SyncProperty names a parser type rather than a target
        /// type. The same Parser form is used on ReimbursementType, CurrentState, CollectType,
        /// OtherManagement, ConfirmOperation, FinalState and LastChangeSource.
        /// </summary>
        [SyncProperty(Parser = typeof(ServiceCommitionTypeEnumConverter))]
        public string CommitionType { get => _commitionType; set { if (_commitionType != value) { _commitionType = value; this.RaisePropertyChanged(() => CommitionType); } } }
        [SyncProperty(Parser = typeof(ServiceReimbursementTypeEnumConverter))]
        public string ReimbursementType { get => _reimbursementType; set { if (_reimbursementType != value) { _reimbursementType = value; this.RaisePropertyChanged(() => ReimbursementType); } } }
        public string ServiceCode { get => _serviceCode; set { if (_serviceCode != value) { _serviceCode = value; this.RaisePropertyChanged(() => ServiceCode); } } }
        public string ServiceTypeCode { get => _serviceTypeCode; set { if (_serviceTypeCode != value) { _serviceTypeCode = value; this.RaisePropertyChanged(() => ServiceTypeCode); } } }
        /// <summary>
        /// CurrentState is a plain string here. The model itself does not limit which text it
        /// accepts; any limit on values comes from whatever uses the named parser.
        /// </summary>
        [SyncProperty(Parser = typeof(ServiceStateTypeEnumConverter))]
        public string CurrentState { get => _currentState; set { if (_currentState != value) { _currentState = value; this.RaisePropertyChanged(() => CurrentState); } } }
        [SyncProperty(Parser = typeof(CollectTypeEnumConverter))]
        public string CollectType { get => _collectType; set { if (_collectType != value) { _collectType = value; this.RaisePropertyChanged(() => CollectType); } } }
        /// <summary>
        /// This second customer address has its own fields, separate from the CustomerAddress
        /// properties above. Changes to one set raise notifications only for that set.
        /// </summary>
        public string Customer2AddressZipcode { get => _customer2AddressZipcode; set { if (_customer2AddressZipcode != value) { _customer2AddressZipcode = value; this.RaisePropertyChanged(() => Customer2AddressZipcode); } } }
        public string Customer2AddressLocation { get => _customer2AddressLocation; set { if (_customer2AddressLocation != value) { _customer2AddressLocation = value; this.RaisePropertyChanged(() => Customer2AddressLocation); } } }
        public string Customer2AddressState { get => _customer2AddressState; set { if (_customer2AddressState != value) { _customer2AddressState = value; this.RaisePropertyChanged(() => Customer2AddressState); } } }
        public string Customer2AddressStreet { get => _customer2AddressStreet; set { if (_customer2AddressStreet != value) { _customer2AddressStreet = value; this.RaisePropertyChanged(() => Customer2AddressStreet); } } }
        public string Customer2Phone { get => _customer2Phone; set { if (_customer2Phone != value) { _customer2Phone = value; this.RaisePropertyChanged(() => Customer2Phone); } } }
        public string DeliveryNotes { get => _deliveryNotes; set { if (_deliveryNotes != value) { _deliveryNotes = value; this.RaisePropertyChanged(() => DeliveryNotes); } } }
        /// <summary>
        /// The source amounts follow the same nullable double plus decimal target pattern as
        /// ServiceAmount.
        /// </summary>
        [SyncProperty(TargetPropertyType = typeof(decimal))]
        public Nullable<double> SourceAmountWithoutCommition { get => _sourceAmountWithoutCommition; set { if (_sourceAmountWithoutCommition != value) { _sourceAmountWithoutCommition = value; this.RaisePropertyChanged(() => SourceAmountWithoutCommition); } } }
        [SyncProperty(TargetPropertyType = typeof(decimal))]
        public Nullable<double> SourceAmount { get => _sourceAmount; set { if (_sourceAmount != value) { _sourceAmount = value; this.RaisePropertyChanged(() => SourceAmount); } } }
        /// <summary>
        /// RelatedPickingSrvNr is a free string with no attribute. Nothing in this class checks it
        /// against any other Number.
        /// </summary>
        public string RelatedPickingSrvNr { get => _relatedPickingSrvNr; set { if (_relatedPickingSrvNr != value) { _relatedPickingSrvNr = value; this.RaisePropertyChanged(() => RelatedPickingSrvNr); } } }
        public string SubscriberNumber { get => _subscriberNumber; set { if (_subscriberNumber != value) { _subscriberNumber = value; this.RaisePropertyChanged(() => SubscriberNumber); } } }
        /// <summary>
        /// Same setter pattern as the other properties; only the closing brace sits on the next
        /// line.
        /// </summary>
        public string CustomerFiscalID { get => _customerFiscalID; set { if (_customerFiscalID != value) { _customerFiscalID = value; this.RaisePropertyChanged(() => CustomerFiscalID); } }
        }
        /// <summary>
        /// Setting MustPayShipment to null after true or false raises a notification, and so does
        /// the reverse.
        /// </summary>
        public Nullable<bool> MustPayShipment { get => _mustPayShipment; set { if (_mustPayShipment != value) { _mustPayShipment = value; this.RaisePropertyChanged(() => MustPayShipment); } } }
        public string PreviousFranchiseID { get => _previousFranchiseID; set { if (_previousFranchiseID != value) { _previousFranchiseID = value; this.RaisePropertyChanged(() => PreviousFranchiseID); } } }
        /// <summary>
        /// ServiceType is the only int property that carries a Parser. Every other parsed property
        /// is a string, so a maintainer cannot assume the parsed value of each property is text.
        /// </summary>
        [SyncProperty(Parser = typeof(ServiceTypeEnumConverter))]
        public int ServiceType { get => _serviceType; set { if (_serviceType != value) { _serviceType = value; this.RaisePropertyChanged(() => ServiceType); } } }

        /// <summary>
        /// OtherManagement and ConfirmOperation each name their own converter type in their
        /// attributes.
        /// </summary>
        [SyncProperty(Parser = typeof(ServiceManagementTypeEnumConverter))]
        public string OtherManagement { get => _otherManagement; set { if (_otherManagement != value) { _otherManagement = value; this.RaisePropertyChanged(() => OtherManagement); } } }
        [SyncProperty(Parser = typeof(ServiceConfirmationTypeEnumConverter))]
        public string ConfirmOperation { get => _confirmOperation; set { if (_confirmOperation != value) { _confirmOperation = value; this.RaisePropertyChanged(() => ConfirmOperation); } } }
        /// <summary>
        /// MustPickReturn is a string with no parser or attribute, unlike the nullable bool used
        /// for MustPayShipment.
        /// </summary>
        public string MustPickReturn { get => _mustPickReturn; set { if (_mustPickReturn != value) { _mustPickReturn = value; this.RaisePropertyChanged(() => MustPickReturn); } } }
        public string EnvelopeNumber { get => _envelopeNumber; set { if (_envelopeNumber != value) { _envelopeNumber = value; this.RaisePropertyChanged(() => EnvelopeNumber); } } }
        /// <summary>
        /// FinalState names ServiceFinalStateParser as its parser, a type outside the
        /// EnumConverter-named group used above.
        /// </summary>
        [SyncProperty(Parser = typeof(ServiceFinalStateParser))]
        public string FinalState { get => _finalState; set { if (_finalState != value) { _finalState = value; this.RaisePropertyChanged(() => FinalState); } } }
        public string Notes { get => _notes; set { if (_notes != value) { _notes = value; this.RaisePropertyChanged(() => Notes); } } }
        /// <summary>
        /// ObligatoryFields, SignTypesAllowed and AllowedFields are single strings. This class does
        /// not split or check their contents.
        /// </summary>
        public string ObligatoryFields { get => _obligatoryFields; set { if (_obligatoryFields != value) { _obligatoryFields = value; this.RaisePropertyChanged(() => ObligatoryFields); } } }
        public string SignTypesAllowed { get => _signTypesAllowed; set { if (_signTypesAllowed != value) { _signTypesAllowed = value; this.RaisePropertyChanged(() => SignTypesAllowed); } } }
        /// <summary>
        /// DocAdmissionDate uses a different pattern from TimeLimit: "dd/MM/yyyy HH:mm". In .NET
        /// custom date patterns, "/" and ":" stand for the culture's date and time separators
        /// unless they are escaped, so the text produced can vary with culture.
        /// </summary>
        [SyncProperty(TargetPropertyType=typeof(string), TargetPropertyFormat = "dd/MM/yyyy HH:mm")]
        public Nullable<DateTime> DocAdmissionDate { get => _docAdmissionDate; set { if (_docAdmissionDate != value) { _docAdmissionDate = value; this.RaisePropertyChanged(() => DocAdmissionDate); } } }
        public Nullable<int> DocNumberOfPages { get => _docNumberOfPages; set { if (_docNumberOfPages != value) { _docNumberOfPages = value; this.RaisePropertyChanged(() => DocNumberOfPages); } } }
        /// <summary>
        /// RowVersion is marked Ignore in its SyncProperty attribute. Its setter compares
        /// references, so assigning a new list with the same bytes raises a notification, while
        /// changing the current list in place raises none.
        /// </summary>
        [SyncProperty(Ignore = true)]
        public List<byte> RowVersion { get => _rowVersion; set { if (_rowVersion != value) { _rowVersion = value; this.RaisePropertyChanged(() => RowVersion); } } }
        /// <summary>
        /// LastChangeSource goes through a parser, while LastChangeSourceFranchise and
        /// LastChangeSourceUser below are plain strings with no attribute.
        /// </summary>
        [SyncProperty(Parser = typeof(LastChangeSourceEnumParser))]
        public string LastChangeSource { get => _lastChangeSource; set { if (_lastChangeSource != value) { _lastChangeSource = value; this.RaisePropertyChanged(() => LastChangeSource); } } }
        /// <summary>
        /// Volumes is a string stored separately from NumberOfVolumes and DeliveredVolumes. Nothing
        /// here keeps these values consistent with each other.
        /// </summary>
        public string Volumes { get => _volumes; set { if (_volumes != value) { _volumes = value; this.RaisePropertyChanged(() => Volumes); } } }
        public string ReturnServiceCode { get => _returnServiceCode; set { if (_returnServiceCode != value) { _returnServiceCode = value; this.RaisePropertyChanged(() => ReturnServiceCode); } } }
        public string AllowedFields { get => _allowedFields; set { if (_allowedFields != value) { _allowedFields = value; this.RaisePropertyChanged(() => AllowedFields); } } }
        public string Assistant { get => _assistant; set { if (_assistant != value) { _assistant = value; this.RaisePropertyChanged(() => Assistant); } } }
        /// <summary>
        /// CompletionTries is nullable, so null is distinct from zero tries. The class itself never
        /// increments it.
        /// </summary>
        public Nullable<int> CompletionTries { get => _completionTries; set { if (_completionTries != value) { _completionTries = value; this.RaisePropertyChanged(() => CompletionTries); } } }
        public string LastChangeSourceFranchise { get => _lastChangeSourceFranchise; set { if (_lastChangeSourceFranchise != value) { _lastChangeSourceFranchise = value; this.RaisePropertyChanged(() => LastChangeSourceFranchise); } } }
        public string LastChangeSourceUser { get => _lastChangeSourceUser; set { if (_lastChangeSourceUser != value) { _lastChangeSourceUser = value; this.RaisePropertyChanged(() => LastChangeSourceUser); } } }
        public string Customer2Contact { get => _customer2Contact; set { if (_customer2Contact != value) { _customer2Contact = value; this.RaisePropertyChanged(() => Customer2Contact); } } }

        /// <summary>
        /// TimeLimitStart and TimeLimit2Start use the same "yyyyMMdd HHmm" pattern as TimeLimit, so
        /// they also carry no seconds when formatted with it.
        /// </summary>
        [SyncProperty(TargetPropertyType = typeof(string), TargetPropertyFormat = "yyyyMMdd HHmm")]
        public Nullable<DateTime> TimeLimitStart { get => _timeLimitStart; set { if (_timeLimitStart != value) { _timeLimitStart = value; this.RaisePropertyChanged(() => TimeLimitStart); } } }

        [SyncProperty(TargetPropertyType = typeof(string), TargetPropertyFormat = "yyyyMMdd HHmm")]
        public Nullable<DateTime> TimeLimit2Start { get => _timeLimit2Start; set { if (_timeLimit2Start != value) { _timeLimit2Start = value; this.RaisePropertyChanged(() => TimeLimit2Start); } } }
        public string ThirdPartyCustomerName { get => _thirdPartyCustomerName; set { if (_thirdPartyCustomerName != value) { _thirdPartyCustomerName = value; this.RaisePropertyChanged(() => ThirdPartyCustomerName); } } }
        public string ThirdPartyLocation { get => _thirdPartyLocation; set { if (_thirdPartyLocation != value) { _thirdPartyLocation = value; this.RaisePropertyChanged(() => ThirdPartyLocation); } } }
        /// <summary>
        /// From here on, Latitud, Longitud, DoNotWantOffers, G3Code and the point and fiscal code
        /// properties are auto-properties. Setting them raises no property-changed notification, so
        /// any view bound to them will not update on change.
        /// </summary>
        public Nullable<double> Latitud { get; set; }
        public Nullable<double> Longitud { get; set; }
        /// <summary>
        /// DoNotWantOffers is a non-nullable bool that starts as false, so "not set" cannot be told
        /// apart from false.
        /// </summary>
        public bool DoNotWantOffers { get; set; }
        public string G3Code { get; set; }
        /// <summary>
        /// Email is the only property in this trailing block with a backing field and the notifying
        /// setter, so bindings are updated for it but not for its neighbours.
        /// </summary>
        public string Email { get => _email; set { if (_email != value) { _email = value; this.RaisePropertyChanged(() => Email); } } }
        /// <summary>
        /// DeliveryPointCode and DeliveryPointCodeType are independent auto-properties. Nothing
        /// here requires them to be set together.
        /// </summary>
        public string DeliveryPointCode { get; set; }
        public string DeliveryPointCodeType { get; set; }
        /// <summary>
        /// PickingPointCode and PickingPointCodeType mirror the delivery pair and are likewise set
        /// independently, without notification.
        /// </summary>
        public string PickingPointCode { get; set; }
        public string PickingPointCodeType { get; set; }
        /// <summary>
        /// CustomerFiscalIdPicking is a separate auto-property from the notifying CustomerFiscalID,
        /// and the class never copies one into the other.
        /// </summary>
        public string CustomerFiscalIdPicking { get; set; }
    }
}
