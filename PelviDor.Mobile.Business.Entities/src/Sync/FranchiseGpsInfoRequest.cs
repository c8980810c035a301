using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Asks for the last known position of the franchise's users.
    /// </summary>
    public class FranchiseGpsInfoRequest : IAuthenticatable
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string Culture { get; set; }
        public string FranchiseId { get; set; }
    }
}
