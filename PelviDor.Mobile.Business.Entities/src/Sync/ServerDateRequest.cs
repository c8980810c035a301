using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Asks the server for its date, to align the device clock.
    /// </summary>
    public class ServerDateRequest : SyncRequestBaseClass
    {
    }
}
