using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Request of the messages addressed to the user.
    /// </summary>
    public class UserMessagesRequest : SyncRequestBaseClass
    {
    }
}
