using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Fields every synchronization response carries: the snapshot reached and how many items came.
    /// </summary>
    public class SyncResponseBaseClass
    {
        public Guid NewSnapshotUID { get; set; }
        public int TransferedItems { get; set; }
        public bool MaxNrRecordsHit { get; set; }
    }
}
