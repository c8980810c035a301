using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Request of the reference data (users, parameters, types...).
    /// </summary>
    public class ReferenceDataRequest : SyncRequestBaseClass
    {
    }
}
