/*
 * Holds a user name and password plus a device identifier, a registration identifier and a numeric
 * platform code as one authenticatable request.
 */
#region Usings
#endregion

namespace PelviDor.Mobile.Business.Entities.Sync
{
    public class PushRegistrationRequest : IAuthenticatable
    {
        public string UserName { get; set; }

        public string Password { get; set; }
        
        public string DeviceID { get; set; }

        public string RegistrationID { get; set; }

        public int Platform { get; set; }
    }
}
