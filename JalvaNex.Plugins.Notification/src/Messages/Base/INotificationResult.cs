namespace JalvaNex.Plugins.Notification.Messages.Base
{
    /// <summary>
    /// The answer a subscriber gives to a two-way message.
    /// </summary>
    public interface INotificationResult
    {
    }
}
