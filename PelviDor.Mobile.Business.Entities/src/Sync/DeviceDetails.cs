using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Request of the services assigned to the user.
    /// </summary>
    public class DeviceDetails : SyncRequestBaseClass
    {
        public bool GetUnassignedServices { get; set; }
    }
}
