using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Operations done on the device, sent to the server.
    /// </summary>
    public class MobileUploadRequest : SyncRequestBaseClass
    {
        public List<MobileOperation> Operations { get; set; }
    }
}
