using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// The service asked for, or null when the server has none.
    /// </summary>
    public class ServiceInfoResponse
    {
        public ServiceDetails Service { get; set; }
    }
}
