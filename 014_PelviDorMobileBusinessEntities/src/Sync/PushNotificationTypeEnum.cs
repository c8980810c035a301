using PelviDor.Mobile.Business.Entities.UserManagement;
using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Bit flags, so both kinds can arrive together: ServicesChanged | MessagesChanged = 3. Zero
    /// means neither kind, but no member names it.
    /// </summary>
    [Flags]
    public enum PushNotificationTypeEnum
    {
        ServicesChanged = 1,
        MessagesChanged = 2
    }
}
