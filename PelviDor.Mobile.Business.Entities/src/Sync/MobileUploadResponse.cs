using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Ids of the uploaded operations the server processed.
    /// </summary>
    public class MobileUploadResponse
    {
        public List<Guid> ProcessedOperationsList { get; set; }
    }
}
