namespace PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes
{
    /// <summary>
    /// An enum containing the different capture image types
    /// </summary>
    public enum NotificationCaptureImageTypeEnum
    {
        /// <summary>
        /// Document image type
        /// </summary>
        Document,

        /// <summary>
        /// Picture image type
        /// </summary>
        Image
    }
}
