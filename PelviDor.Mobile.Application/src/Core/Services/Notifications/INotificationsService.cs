using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Routes;

namespace PelviDor.Mobile.Application.Core.Services.Notifications
{
    /// <summary>
    /// Service for crate <see cref="NotificationModel"/> instances from notification content
    /// </summary>
    public interface INotificationsService
    {
        /// <summary>
        /// Create a <see cref="NotificationModel"/>
        /// </summary>
        /// <param name="content">Instance of notification model</param>
        /// <returns>Instance of NotificationModel</returns>
        Task<NotificationModel> CreateNotificationModelAsync(string content);
    }
}
