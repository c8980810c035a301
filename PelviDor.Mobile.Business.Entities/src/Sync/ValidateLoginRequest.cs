using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Checks a user's credentials on this terminal.
    /// </summary>
    public class ValidateLoginRequest : IAuthenticatable
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceID { get; set; }
        public string ESN { get; set; }
    }
}
