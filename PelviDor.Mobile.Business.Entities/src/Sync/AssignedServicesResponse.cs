using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Services that are new, changed or gone since the last snapshot.
    /// </summary>
    public class AssignedServicesResponse : SyncResponseBaseClass
    {
        public List<ServiceDetails> NewServices { get; set; }
        public List<ServiceDetails> UpdatedServices { get; set; }
        public List<Guid> DeletedServices { get; set; }
    }
}
