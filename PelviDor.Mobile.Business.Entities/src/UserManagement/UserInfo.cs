namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// The signed-in user as the configuration keeps it.
    /// </summary>
    public class UserInfo
    {
        public string Username { get; set; }
        public string UserID { get; set; }
        public string StoreID { get; set; }
        public string Profile { get; set; }
    }
}
