/*
 * Parses notification JSON with Json.NET into a NotificationContent, and each of its controls
 * entries passes through the converter declared on NotificationDetailItem. Malformed JSON makes
 * the call throw.
 */
using JalvaNex.Plugins.Notification;
using PelviDor.Mobile.Resources.Remote;
using System.Threading.Tasks;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using Newtonsoft.Json;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Services.Notifications
{
    public class NotificationsService : INotificationsService
    {
        public async Task<NotificationModel> CreateNotificationModelAsync(string jsonContent)
        {
			NotificationContent deserializedContent = JsonConvert.DeserializeObject<NotificationContent>(jsonContent);

			return null;
        }
    }
}
