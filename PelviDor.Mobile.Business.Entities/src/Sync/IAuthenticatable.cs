/*
 * Contract for objects that carry a user name, password and device id.
 */
namespace PelviDor.Mobile.Business.Entities.Sync
{
    public interface IAuthenticatable
    {
        string UserName { get; set; }
        string Password { get; set; }
        string DeviceID { get; set; }
    }
}
