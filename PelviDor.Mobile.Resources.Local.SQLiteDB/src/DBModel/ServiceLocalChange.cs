/*
 * Holds one locally made change to a service as a row of the ServiceLocalChanges table and
 * converts it to and from the business entity. ServiceNumber is the primary key, so the table has
 * at most one row per service. Both conversions return null for a null argument and copy all
 * eleven fields unchanged, including NewState as the same enum value.
 */
using System;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("ServiceLocalChanges")]
    public sealed class ServiceLocalChange : IConvertible<Mobile.Business.Entities.Operation.ServiceLocalChange, ServiceLocalChange>
    {
        [PrimaryKey]
        public string ServiceNumber { get; set; }
        public string NewFranchise { get; set; }
        public string NewMessenger { get; set; }
        public ServiceStateTypeEnum NewState { get; set; }
        public string IssueTypeId { get; set; }
        public string IssueTypeDescription { get; set; }
        public string IssueNotes { get; set; }
        public int DeliveredVolumes { get; set; }
        /// <summary>
        /// LastChangeTime is passed through as is, with no change of time zone or DateTime kind.
        /// </summary>
        public DateTime LastChangeTime { get; set; }
        /// <summary>
        /// Volumes stays a single string here, unlike the barcodes in ServiceAssignment, and no
        /// splitting or joining happens in either direction.
        /// </summary>
        public string Volumes { get; set; }
        /// <summary>
        /// CompletionTries is copied as a plain count, and neither method increments or resets it.
        /// </summary>
        public int CompletionTries { get; set; }

        public ServiceLocalChange ConvertBusinessToDB(Mobile.Business.Entities.Operation.ServiceLocalChange entity)
        {
            if (entity == null)
            {
                return null;
            }

            // The new row's fields come only from the argument, and the instance this method is
            // called on is left untouched.
            return new ServiceLocalChange
            {
                CompletionTries = entity.CompletionTries,
                DeliveredVolumes = entity.DeliveredVolumes,
                IssueNotes = entity.IssueNotes,
                IssueTypeDescription = entity.IssueTypeDescription,
                IssueTypeId = entity.IssueTypeId,
                LastChangeTime = entity.LastChangeTime,
                NewFranchise = entity.NewFranchise,
                NewMessenger = entity.NewMessenger,
                NewState = entity.NewState,
                ServiceNumber = entity.ServiceNumber,
                Volumes = entity.Volumes
            };
        }

        public Mobile.Business.Entities.Operation.ServiceLocalChange ConvertDBToBusiness(ServiceLocalChange entity)
        {
            if (entity == null)
            {
                return null;
            }

            return new Mobile.Business.Entities.Operation.ServiceLocalChange
            {
                CompletionTries = entity.CompletionTries,
                DeliveredVolumes = entity.DeliveredVolumes,
                IssueNotes = entity.IssueNotes,
                IssueTypeDescription = entity.IssueTypeDescription,
                IssueTypeId = entity.IssueTypeId,
                LastChangeTime = entity.LastChangeTime,
                NewFranchise = entity.NewFranchise,
                NewMessenger = entity.NewMessenger,
                NewState = entity.NewState,
                ServiceNumber = entity.ServiceNumber,
                Volumes = entity.Volumes
            };
        }
    }
}
