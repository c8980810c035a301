namespace PelviDor.Mobile.Business.Entities.Messaging
{
    /// <summary>
    /// Values are 1, 2 and 4 rather than consecutive numbers.
    /// </summary>
    public enum SelfGeneratedMessageSoundEnum
    {
        Urgent = 1,
        Normal = 2,
        None = 4
    }
}
