namespace PelviDor.Mobile.Application.Core.Services.Notifications.NotificationsDetailItems
{
    /// <summary>
    /// An enum containing the different types of notification images
    /// </summary>
    public enum NotificationTypeEnum
    {
        /// <summary>
        /// Signature image type
        /// </summary>
        Signature,

        /// <summary>
        /// Picture image type
        /// </summary>
        Image
    }
}
