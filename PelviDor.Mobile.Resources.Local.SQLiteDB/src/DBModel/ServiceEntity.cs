/*
 * Converts one service between the business entity and a SQLite-net table row, in both directions.
 * SQLite-net turns each public read-write property below into a column named after that property,
 * and the [Table] and [PrimaryKey] attributes set the table name and the key. ConvertBusinessToDB
 * builds the row to store from a business entity, and ConvertDBToBusiness builds a business entity
 * from a stored row. Neither converter reads or changes the instance it is called on, so a blank
 * instance is enough to run either one. The two must assign the same columns for a service to come
 * back unchanged after a save and reload.
 */
using System;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    /// <summary>
    /// Full local snapshot of one delivery or pickup service, keyed by its service Number. Saving a
    /// service with an existing Number replaces that row when insert-or-replace is used.
    /// </summary>
    [Table("ServiceEntities")]
    public sealed class ServiceEntity : IConvertible<Mobile.Business.Entities.Operation.ServiceEntity, ServiceEntity>
    {
        /// <summary>
        /// The service number is the key. ServiceLocalChange.ServiceNumber points at it to link
        /// pending edits.
        /// </summary>
        [PrimaryKey]
        public string Number { get; set; }

        /// <summary>
        /// SQLite-net stores enum properties as their integer values unless told otherwise, so
        /// renumbering a member of ServiceTypeEnum changes the meaning of rows already on the
        /// device; the same holds for every enum column below.
        /// </summary>
        public ServiceTypeEnum ServiceType { get; set; }

        /// <summary>
        /// Franchise and messenger IDs are plain text; this class declares no foreign key or index
        /// on them.
        /// </summary>
        public string AssignedFranchiseID { get; set; }

        public string AssignedMessengerID { get; set; }

        /// <summary>
        /// Both converters copy DueOn and CreatedOn unchanged; the form in which a DateTime is
        /// written to the file is set by the SQLite connection's settings, not by this class.
        /// </summary>
        public DateTime DueOn { get; set; }

        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// NumberOfVolumes and DeliveredVolumes are separate integers; nothing here checks that
        /// DeliveredVolumes stays at or below NumberOfVolumes, or relates either one to the Volumes
        /// string.
        /// </summary>
        public int NumberOfVolumes { get; set; }

        public int DeliveredVolumes { get; set; }

        /// <summary>
        /// Plain text; it is not declared as a reference to another row's Number, so a missing
        /// parent row is not detected here.
        /// </summary>
        public string ParentService { get; set; }

        /// <summary>
        /// The nullable slot times stay NULL in SQLite when a slot is not set. The plain DateTime
        /// fields instead fall back to DateTime.MinValue.
        /// </summary>
        public DateTime? TimeSlot1From { get; set; }

        public DateTime? TimeSlot1To { get; set; }

        public DateTime? TimeSlot2From { get; set; }

        public DateTime? TimeSlot2To { get; set; }

        /// <summary>
        /// TimeLimit is text rather than a DateTime, so whatever time format it holds passes
        /// through both converters without parsing or checking.
        /// </summary>
        public string TimeLimit { get; set; }

        public CollectTypeEnum CollectType { get; set; }

        /// <summary>
        /// SQLite-net stores decimal as a floating-point column, so amounts and weight may not
        /// reload with exactly the same digits.
        /// </summary>
        public decimal Weight { get; set; }

        public int Score { get; set; }

        public ServiceManagementTypeEnum OtherManagement { get; set; }

        public ServiceConfirmationTypeEnum ConfirmOperation { get; set; }

        public string EnvelopeNumber { get; set; }

        /// <summary>
        /// MustPickReturn is text, not a bool, and both converters copy it as is; the meaning of
        /// its values is defined by whatever code writes and reads it, not by this class.
        /// </summary>
        public string MustPickReturn { get; set; }

        public int ScoreCredit { get; set; }

        public ServiceCommitionTypeEnum CommitionType { get; set; }

        public ServiceReimbursementTypeEnum ReimbursementType { get; set; }

        /// <summary>
        /// CurrentState is an enum column while FinalState is free text; the two are copied
        /// independently and never checked against each other.
        /// </summary>
        public ServiceStateTypeEnum CurrentState { get; set; }

        public string ServiceCode { get; set; }

        public string ServiceTypeCode { get; set; }

        public string SubscriberNumber { get; set; }

        /// <summary>
        /// Held as text because ConvertBusinessToDB turns the business Guid into a string with
        /// ToString, whose default form is 32 hex digits in five hyphen-separated groups
        /// (8-4-4-4-12), a form the Guid constructor reads back on reload.
        /// </summary>
        public string RecordUID { get; set; }

        public string RelatedPickingSrvNr { get; set; }

        public decimal SourceAmount { get; set; }

        public decimal ServiceAmount { get; set; }

        public decimal ServiceReimbursement { get; set; }

        public decimal ServiceAmmountPaid { get; set; }

        /// <summary>
        /// No amount here is derived from another: SourceAmountWithoutCommition, for one, is stored
        /// as given and not computed from SourceAmount or the commission fields.
        /// </summary>
        public decimal SourceAmountWithoutCommition { get; set; }

        public string PickingNotes { get; set; }

        public string DeliveryNotes { get; set; }

        /// <summary>
        /// Customer* and Customer2* are two flat blocks of columns, and each field is copied only
        /// to the business property of the same name, so the blocks stay apart.
        /// </summary>
        public string CustomerName { get; set; }

        public string CustomerDepartment { get; set; }

        public string CustomerPhone { get; set; }

        public string CustomerReference { get; set; }

        public string CustomerAddressStreet { get; set; }

        public string CustomerAddressLocation { get; set; }

        public string CustomerAddressZipcode { get; set; }

        public string CustomerAddressState { get; set; }

        public string CustomerContact { get; set; }

        public string CustomerCountry { get; set; }

        public string CustomerFiscalID { get; set; }

        public string Customer2Name { get; set; }

        public string Customer2Phone { get; set; }

        public string Customer2AddressStreet { get; set; }

        public string Customer2AddressLocation { get; set; }

        public string Customer2AddressZipcode { get; set; }

        public string Customer2AddressState { get; set; }

        public string Customer2Contact { get; set; }

        public string Customer2Department { get; set; }

        public string Customer2Country { get; set; }

        public string Customer2Reference { get; set; }

        /// <summary>
        /// SQLite-net stores bool properties as integers 0 and 1, so this column and the other
        /// flags read back as true or false.
        /// </summary>
        public bool MustPayShipment { get; set; }

        /// <summary>
        /// CompletedTime is nullable, so a service that has not been completed can keep NULL here
        /// instead of a placeholder date.
        /// </summary>
        public DateTime? CompletedTime { get; set; }

        public string PreviousFranchiseID { get; set; }

        public string FinalState { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Kept as a byte blob and passed through unchanged in both directions for the server's
        /// version check.
        /// </summary>
        public byte[] RowVersion { get; set; }

        /// <summary>
        /// ObligatoryFields, AllowedFields and SignTypesAllowed are each stored as one text value;
        /// neither converter splits or validates them, so their inner format belongs to the code
        /// that writes them.
        /// </summary>
        public string ObligatoryFields { get; set; }

        public string SignTypesAllowed { get; set; }

        /// <summary>
        /// A date kept as text and copied unparsed; its format is not checked on either path.
        /// </summary>
        public string DocAdmissionDate { get; set; }

        public int DocNumberOfPages { get; set; }

        /// <summary>
        /// Volumes are kept as one opaque string. This class neither splits nor parses it.
        /// </summary>
        public string Volumes { get; set; }

        public string ReturnServiceCode { get; set; }

        public string AllowedFields { get; set; }

        /// <summary>
        /// Copied as stored; any trimming or case folding needed for comparisons is left to the
        /// callers.
        /// </summary>
        public string Assistant { get; set; }

        /// <summary>
        /// A plain counter; this class neither increments it nor caps it.
        /// </summary>
        public int CompletionTries { get; set; }

        /// <summary>
        /// LastChangeSource, LastChangeSourceFranchise and LastChangeSourceUser are three separate
        /// columns; nothing here keeps them consistent with each other.
        /// </summary>
        public LastChangeSourceEnum LastChangeSource { get; set; }

        public string LastChangeSourceFranchise { get; set; }

        public string LastChangeSourceUser { get; set; }

        public bool IsUnread { get; set; }

        /// <summary>
        /// An integer position; nothing here keeps it unique across rows.
        /// </summary>
        public int Order { get; set; }

        public string TimeLimitStart { get; set; }

        public string TimeLimit2Start { get; set; }

        /// <summary>
        /// The four picking slot fields mirror the delivery slots and are copied to their own
        /// same-named business properties, so the two sets of slots never overwrite each other.
        /// </summary>
        public DateTime? TimeSlot1FromPicking { get; set; }

        public DateTime? TimeSlot1ToPicking { get; set; }

        public DateTime? TimeSlot2FromPicking { get; set; }

        public DateTime? TimeSlot2ToPicking { get; set; }

        public string ThirdPartyCustomerName { get; set; }

        public string ThirdPartyLocation { get; set; }

        /// <summary>
        /// NULL means no position is known. Zero would be a real coordinate.
        /// </summary>
        public double? Latitud { get; set; }

        /// <summary>
        /// Copied independently of Latitud, so one may be NULL while the other holds a value;
        /// nothing here keeps the pair together.
        /// </summary>
        public double? Longitud { get; set; }

        public bool HasCreatedGeofenceMO { get; set; }

        public bool HasGeofence { get; set; }

        public bool DoNotWantOffers { get; set; }

        public string G3Code { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Unlike CompletedTime this DateTime is not nullable, so a row whose planned route never
        /// changed can only be recognised by its fallback value.
        /// </summary>
        public DateTime LastChangeTimeForPlannedRoute { get; set; }

        /// <summary>
        /// Each point code has its own type column; the code and its type are copied as given and
        /// never checked against each other.
        /// </summary>
        public string DeliveryPointCode { get; set; }
        
        public string DeliveryPointCodeType { get; set; }

        public string PickingPointCode { get; set; }
        
        public string PickingPointCodeType { get; set; }

        /// <summary>
        /// CustomerFiscalID and CustomerFiscalIdPicking, with their different casing, are separate
        /// columns, each copied only to the business property spelled the same way.
        /// </summary>
        public string CustomerFiscalIdPicking { get; set; }

        /// <summary>
        /// Returns null for null. Every column is copied one to one, and only RecordUID changes
        /// type, from Guid to text.
        /// </summary>
        public ServiceEntity ConvertBusinessToDB(Mobile.Business.Entities.Operation.ServiceEntity entity)
        {
            // Because of this guard, a caller that maps a sequence through this method gets a null
            // element back for each null one instead of an exception.
            if (entity == null)
            {
                return null;
            }

            // Each call builds a new row; strings and value types stand alone, but RowVersion is a
            // byte array, so the row and the business entity share one array, and changing its
            // bytes through one object shows in the other.
            return new ServiceEntity
            {
                AllowedFields = entity.AllowedFields,
                Assistant = entity.Assistant,
                AssignedFranchiseID = entity.AssignedFranchiseID,
                AssignedMessengerID = entity.AssignedMessengerID,
                CollectType = entity.CollectType,
                CommitionType = entity.CommitionType,
                CompletedTime = entity.CompletedTime,
                CompletionTries = entity.CompletionTries,
                ConfirmOperation = entity.ConfirmOperation,
                CreatedOn = entity.CreatedOn,
                CurrentState = entity.CurrentState,
                Customer2AddressLocation = entity.Customer2AddressLocation,
                Customer2AddressState = entity.Customer2AddressState,
                Customer2AddressStreet = entity.Customer2AddressStreet,
                Customer2AddressZipcode = entity.Customer2AddressZipcode,
                Customer2Contact = entity.Customer2Contact,
                Customer2Country = entity.Customer2Country,
                Customer2Department = entity.Customer2Department,
                Customer2Name = entity.Customer2Name,
                Customer2Phone = entity.Customer2Phone,
                Customer2Reference = entity.Customer2Reference,
                CustomerAddressLocation = entity.CustomerAddressLocation,
                CustomerAddressState = entity.CustomerAddressState,
                CustomerAddressStreet = entity.CustomerAddressStreet,
                CustomerAddressZipcode = entity.CustomerAddressZipcode,
                CustomerContact = entity.CustomerContact,
                CustomerCountry = entity.CustomerCountry,
                CustomerDepartment = entity.CustomerDepartment,
                CustomerFiscalID = entity.CustomerFiscalID,
                CustomerName = entity.CustomerName,
                CustomerPhone = entity.CustomerPhone,
                CustomerReference = entity.CustomerReference,
                DeliveredVolumes = entity.DeliveredVolumes,
                DeliveryNotes = entity.DeliveryNotes,
                DocAdmissionDate = entity.DocAdmissionDate,
                DocNumberOfPages = entity.DocNumberOfPages,
                DueOn = entity.DueOn,
                EnvelopeNumber = entity.EnvelopeNumber,
                FinalState = entity.FinalState,
                IsUnread = entity.IsUnread,
                LastChangeSource = entity.LastChangeSource,
                LastChangeSourceFranchise = entity.LastChangeSourceFranchise,
                LastChangeSourceUser = entity.LastChangeSourceUser,
                MustPayShipment = entity.MustPayShipment,
                MustPickReturn = entity.MustPickReturn,
                Notes = entity.Notes,
                Number = entity.Number,
                NumberOfVolumes = entity.NumberOfVolumes,
                ObligatoryFields = entity.ObligatoryFields,
                Order = entity.Order,
                OtherManagement = entity.OtherManagement,
                ParentService = entity.ParentService,
                PickingNotes = entity.PickingNotes,
                PreviousFranchiseID = entity.PreviousFranchiseID,
                RecordUID = entity.RecordUID.ToString(),
                ReimbursementType = entity.ReimbursementType,
                RelatedPickingSrvNr = entity.RelatedPickingSrvNr,
                RowVersion = entity.RowVersion,
                Score = entity.Score,
                ScoreCredit = entity.ScoreCredit,
                ServiceAmmountPaid = entity.ServiceAmmountPaid,
                ServiceAmount = entity.ServiceAmount,
                ServiceCode = entity.ServiceCode,
                ServiceReimbursement = entity.ServiceReimbursement,
                ServiceType = entity.ServiceType,
                ServiceTypeCode = entity.ServiceTypeCode,
                SignTypesAllowed = entity.SignTypesAllowed,
                SourceAmount = entity.SourceAmount,
                SourceAmountWithoutCommition = entity.SourceAmountWithoutCommition,
                SubscriberNumber = entity.SubscriberNumber,
                TimeLimit = entity.TimeLimit,
                TimeSlot1From = entity.TimeSlot1From,
                TimeSlot1To = entity.TimeSlot1To,
                TimeSlot2From = entity.TimeSlot2From,
                TimeSlot2To = entity.TimeSlot2To,
                TimeSlot1FromPicking = entity.TimeSlot1FromPicking,
                TimeSlot1ToPicking = entity.TimeSlot1ToPicking,
                TimeSlot2FromPicking = entity.TimeSlot2FromPicking,
                TimeSlot2ToPicking = entity.TimeSlot2ToPicking,
                Volumes = entity.Volumes,
                Weight = entity.Weight,
                ReturnServiceCode = entity.ReturnServiceCode,
                TimeLimitStart = entity.TimeLimitStart,
                TimeLimit2Start = entity.TimeLimit2Start,
                ThirdPartyLocation = entity.ThirdPartyLocation,
                ThirdPartyCustomerName = entity.ThirdPartyCustomerName,
                Latitud = entity.Latitud,
                Longitud = entity.Longitud,
                HasCreatedGeofenceMO = entity.HasCreatedGeofenceMO,
                HasGeofence = entity.HasGeofence,
                DoNotWantOffers = entity.DoNotWantOffers,
                G3Code = entity.G3Code,
                Email = entity.Email,
                LastChangeTimeForPlannedRoute = entity.LastChangeTimeForPlannedRoute,
                DeliveryPointCode = entity.DeliveryPointCode,
                DeliveryPointCodeType = entity.DeliveryPointCodeType,
                PickingPointCode = entity.PickingPointCode,
                PickingPointCodeType = entity.PickingPointCodeType,
                CustomerFiscalIdPicking = entity.CustomerFiscalIdPicking
            };
        }

        /// <summary>
        /// Returns null for null. When a column is added, both converters need the new assignment,
        /// or the value is lost on the save or reload path.
        /// </summary>
        public Mobile.Business.Entities.Operation.ServiceEntity ConvertDBToBusiness(ServiceEntity entity)
        {
            // Meant for a row read back from the table; unlike the other direction, this
            // conversion can throw, because RecordUID has to be parsed.
            if (entity == null)
            {
                return null;
            }

            // Each call returns a new business entity that again shares the RowVersion array with
            // the row; new Guid throws on a null RecordUID and on text it cannot read as a Guid,
            // which fails the whole conversion.
            return new PelviDor.Mobile.Business.Entities.Operation.ServiceEntity
            {
                AllowedFields = entity.AllowedFields,
                AssignedFranchiseID = entity.AssignedFranchiseID,
                AssignedMessengerID = entity.AssignedMessengerID,
                CollectType = entity.CollectType,
                CommitionType = entity.CommitionType,
                CompletedTime = entity.CompletedTime,
                CompletionTries = entity.CompletionTries,
                ConfirmOperation = entity.ConfirmOperation,
                CreatedOn = entity.CreatedOn,
                CurrentState = entity.CurrentState,
                Customer2AddressLocation = entity.Customer2AddressLocation,
                Customer2AddressState = entity.Customer2AddressState,
                Customer2AddressStreet = entity.Customer2AddressStreet,
                Customer2AddressZipcode = entity.Customer2AddressZipcode,
                Customer2Contact = entity.Customer2Contact,
                Customer2Country = entity.Customer2Country,
                Customer2Department = entity.Customer2Department,
                Customer2Name = entity.Customer2Name,
                Customer2Phone = entity.Customer2Phone,
                Customer2Reference = entity.Customer2Reference,
                CustomerAddressLocation = entity.CustomerAddressLocation,
                CustomerAddressState = entity.CustomerAddressState,
                CustomerAddressStreet = entity.CustomerAddressStreet,
                CustomerAddressZipcode = entity.CustomerAddressZipcode,
                CustomerContact = entity.CustomerContact,
                CustomerCountry = entity.CustomerCountry,
                CustomerDepartment = entity.CustomerDepartment,
                CustomerFiscalID = entity.CustomerFiscalID,
                CustomerName = entity.CustomerName,
                CustomerPhone = entity.CustomerPhone,
                CustomerReference = entity.CustomerReference,
                DeliveredVolumes = entity.DeliveredVolumes,
                DeliveryNotes = entity.DeliveryNotes,
                DocAdmissionDate = entity.DocAdmissionDate,
                DocNumberOfPages = entity.DocNumberOfPages,
                DueOn = entity.DueOn,
                EnvelopeNumber = entity.EnvelopeNumber,
                FinalState = entity.FinalState,
                IsUnread = entity.IsUnread,
                LastChangeSource = entity.LastChangeSource,
                LastChangeSourceFranchise = entity.LastChangeSourceFranchise,
                LastChangeSourceUser = entity.LastChangeSourceUser,
                MustPayShipment = entity.MustPayShipment,
                MustPickReturn = entity.MustPickReturn,
                Notes = entity.Notes,
                Number = entity.Number,
                NumberOfVolumes = entity.NumberOfVolumes,
                ObligatoryFields = entity.ObligatoryFields,
                Order = entity.Order,
                OtherManagement = entity.OtherManagement,
                ParentService = entity.ParentService,
                PickingNotes = entity.PickingNotes,
                PreviousFranchiseID = entity.PreviousFranchiseID,
                RecordUID = new Guid(entity.RecordUID),
                ReimbursementType = entity.ReimbursementType,
                RelatedPickingSrvNr = entity.RelatedPickingSrvNr,
                RowVersion = entity.RowVersion,
                Score = entity.Score,
                ScoreCredit = entity.ScoreCredit,
                ServiceAmmountPaid = entity.ServiceAmmountPaid,
                ServiceAmount = entity.ServiceAmount,
                ServiceCode = entity.ServiceCode,
                ServiceReimbursement = entity.ServiceReimbursement,
                ServiceType = entity.ServiceType,
                ServiceTypeCode = entity.ServiceTypeCode,
                SignTypesAllowed = entity.SignTypesAllowed,
                SourceAmount = entity.SourceAmount,
                SourceAmountWithoutCommition = entity.SourceAmountWithoutCommition,
                SubscriberNumber = entity.SubscriberNumber,
                TimeLimit = entity.TimeLimit,
                TimeSlot1From = entity.TimeSlot1From,
                TimeSlot1To = entity.TimeSlot1To,
                TimeSlot2From = entity.TimeSlot2From,
                TimeSlot2To = entity.TimeSlot2To,
                TimeSlot1FromPicking = entity.TimeSlot1FromPicking,
                TimeSlot1ToPicking = entity.TimeSlot1ToPicking,
                TimeSlot2FromPicking = entity.TimeSlot2FromPicking,
                TimeSlot2ToPicking = entity.TimeSlot2ToPicking,
                Volumes = entity.Volumes,
                Weight = entity.Weight,
                ReturnServiceCode = entity.ReturnServiceCode,
                Assistant = entity.Assistant,
                TimeLimitStart = entity.TimeLimitStart,
                TimeLimit2Start = entity.TimeLimit2Start,
                ThirdPartyCustomerName = entity.ThirdPartyCustomerName,
                ThirdPartyLocation = entity.ThirdPartyLocation,
                Latitud = entity.Latitud,
                Longitud = entity.Longitud,
                HasCreatedGeofenceMO = entity.HasCreatedGeofenceMO,
                HasGeofence = entity.HasGeofence,
                DoNotWantOffers = entity.DoNotWantOffers,
                G3Code = entity.G3Code,
                Email = entity.Email,
                LastChangeTimeForPlannedRoute = entity.LastChangeTimeForPlannedRoute,
                DeliveryPointCode = entity.DeliveryPointCode,
                DeliveryPointCodeType = entity.DeliveryPointCodeType,
                PickingPointCode = entity.PickingPointCode,
                PickingPointCodeType = entity.PickingPointCodeType,
                CustomerFiscalIdPicking = entity.CustomerFiscalIdPicking
            };
        }
    }
}
