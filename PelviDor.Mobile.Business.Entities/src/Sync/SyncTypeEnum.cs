using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Entities.UserManagement;
using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Bit flags that start at 2, so bit 1 has no meaning here and 0 means nothing to sync.
    /// Combining types adds their bits, for example Services | Messages = 6, and all six types
    /// together = 126.
    /// </summary>
    [Flags]
    public enum SyncTypeEnum
    {
        /// <summary>
        /// Bit value 2.
        /// </summary>
        Services=2,

        Messages = 4,

        /// <summary>
        /// Referencia datos del terminal
        /// </summary>
        ReferenceData=8,

        /// <summary>
        /// Operaciones móviles de referencia al terminal
        /// </summary>
        MobileOperations= 16,

        /// <summary>
        /// Ficheros que se sincronizan previamente
        /// </summary>
        Files = 32,

        /// <summary>
        /// Indica la necesidad de actualizar la hora del terminal
        /// </summary>
        Date = 64,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ActionsReset = 0x1,
        Login = 0x80,
        ReferenceDataSync = ReferenceData,
        Downloads = Services | Messages | ReferenceData,
        Uploads = MobileOperations,
        LastTraces = Messages,
        AcceptMessages = MobileOperations,
        UserMessages = Messages,
        Operations = MobileOperations,
        Reference = ReferenceData,
        Upload = MobileOperations,
        All = Services | Messages | ReferenceData | MobileOperations,
    }
}
