using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Fields every synchronization request sends: who asks, from which device and from which snapshot on.
    /// </summary>
    public class SyncRequestBaseClass : IAuthenticatable
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string UserID { get; set; }
        public string FranchiseID { get; set; }
        public Guid LastSnapshotID { get; set; }
        public Guid SessionID { get; set; }
        public string Culture { get; set; }
        public string GpsInformation { get; set; }
    }
}
