using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// User messages that are new, changed or gone.
    /// </summary>
    public class UserMessagesResponse : SyncResponseBaseClass
    {
        public List<UserMessage> NewMessages { get; set; }
        public List<UserMessage> UpdatedMessages { get; set; }
        public List<Guid> DeletedMessages { get; set; }
    }
}
