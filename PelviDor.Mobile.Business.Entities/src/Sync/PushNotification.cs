namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// A push notification the server sends to a device: who it is for (user, franchise, device),
    /// its id and its type (a PushNotificationTypeEnum name).
    /// </summary>
    public class PushNotification
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string UserID { get; set; }
        public string FranchiseID { get; set; }
        public string DeviceID { get; set; }
    }
}
