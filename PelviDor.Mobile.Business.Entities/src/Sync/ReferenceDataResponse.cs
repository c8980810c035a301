using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Reference records that are new, changed or gone, and whether this terminal may be used.
    /// </summary>
    public class ReferenceDataResponse : SyncResponseBaseClass
    {
        public TerminalValidationEnum TerminalValidation { get; set; }
        public List<ReferenceRecord> NewMessages { get; set; }
        public List<ReferenceRecord> UpdatedMessages { get; set; }
        public List<Guid> DeletedMessages { get; set; }
    }
}
