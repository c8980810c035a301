/*
 * Persists the outcome of synchronization runs in the SyncStates table, keyed by an integer ID the
 * caller supplies. Unlike the other models it has no RecordUID or RowVersion; the Guid it carries
 * is SnapshotID, written as text and parsed back with new Guid. The dates, success flag and
 * message are copied directly, and null input gives null output.
 */
using SQLite;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using BEntity = PelviDor.Mobile.Business.Entities.Sync;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    /// <summary>
    /// Class <see cref="SyncState"/>. Registers the last sync status
    /// </summary>
    [Table("SyncStates")]
    public sealed class SyncState : IConvertible<BEntity.SyncState, SyncState>
    {
        [PrimaryKey]
        public Int32 ID { get; set; }
        public string SnapshotID { get; set; }
        /// <summary>
        /// Both dates are nullable and the converters pass them through unchanged, so a null
        /// LastSuccessDate stays null in both directions.
        /// </summary>
        public DateTime? LastSuccessDate { get; set; }
        public DateTime? LastSynchronization { get; set; }
        public bool LastSyncSuccess { get; set; }
        public string LastSyncMessage { get; set; }

        public SyncState ConvertBusinessToDB(BEntity.SyncState entity)
        {
            return entity == null ? null : new SyncState
            {
                ID = entity.ID,
                LastSuccessDate = entity.LastSuccessDate,
                LastSynchronization = entity.LastSynchronization,
                LastSyncMessage = entity.LastSyncMessage,
                LastSyncSuccess = entity.LastSyncSuccess,
                SnapshotID = entity.SnapshotID.ToString()
            };
        }

        public BEntity.SyncState ConvertDBToBusiness(SyncState entity)
        {
            // new Guid throws if SnapshotID is null or not Guid text.
            return entity == null ? null : new BEntity.SyncState
            {
                ID = entity.ID,
                LastSuccessDate = entity.LastSuccessDate,
                LastSynchronization = entity.LastSynchronization,
                LastSyncMessage = entity.LastSyncMessage,
                LastSyncSuccess = entity.LastSyncSuccess,
                SnapshotID = new System.Guid(entity.SnapshotID)
            };
        }
    }
}
