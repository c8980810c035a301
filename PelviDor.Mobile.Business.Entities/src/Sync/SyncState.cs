using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Progress of one kind of synchronization; ID is the SyncTypeEnum value.
    /// </summary>
    public class SyncState
    {
        public SyncState()
        {
        }

        public SyncState(int id)
        {
            this.ID = id;
        }

        public int ID { get; set; }
        public Guid SnapshotID { get; set; }
        public DateTime? LastSuccessDate { get; set; }
        public DateTime? LastSynchronization { get; set; }
        public bool LastSyncSuccess { get; set; }
        public string LastSyncMessage { get; set; }
    }
}
