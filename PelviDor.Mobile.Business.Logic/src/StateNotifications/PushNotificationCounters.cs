namespace PelviDor.Mobile.Business.Logic.StateNotifications
{
    /// <summary>
    /// The counters a local notification carries (as JSON) about the courier's pending work: new
    /// and late pickings, deliveries and tasks, and unread messages.
    /// </summary>
    public class PushNotificationCounters
    {
        public int NewPickingsCount { get; set; }
        public int LatePickingsCount { get; set; }
        public int NewDeliveriesCount { get; set; }
        public int LateDeliveriesCount { get; set; }
        public int NewTasksCount { get; set; }
        public int LateTasksCount { get; set; }
        public int MessagesCount { get; set; }
    }
}
