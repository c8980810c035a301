/*
 * Pairs a notification content object with a separate content string. Both start null.
 */
using PelviDor.Mobile.Application.Core.Services.Notifications;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class NotificationsParameters
    {
        public NotificationContent NotificationContent { get; set; }

        public string Content { get; set; }
    }
}
