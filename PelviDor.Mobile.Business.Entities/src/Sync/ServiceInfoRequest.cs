using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Asks the server for one service by number.
    /// </summary>
    public class ServiceInfoRequest : IAuthenticatable
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string Culture { get; set; }
        public string ServiceNumber { get; set; }
    }
}
