using System;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    [Flags]
    public enum SyncResultEnum
    {
        Unknown = 1 << 0,
        Success = 1 << 1,
        ConnectionError = 1 << 2,
        PersistenceError = 1 << 3,
    }
}
