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
        MessagesChanged = 2,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Service = 0x4,
        Task = 0x8,
        MessagePending = 0x10,
        PriorityMessagePending = 0x20,
    }
}
