/*
 * A Flags enum in which each base result is its own bit, 1 through 16, so results combine with |.
 * Unknown is 1, so the default value 0 matches no named member.
 */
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

        // Names the other parts use for these results: OK and Succeeded stand for Success,
        // WithoutConnection for ConnectionError; NoAcess (access refused) is a result of its own.
        NoAcess = 1 << 4,
        OK = Success,
        Succeeded = Success,
        WithoutConnection = ConnectionError,
    }
}
