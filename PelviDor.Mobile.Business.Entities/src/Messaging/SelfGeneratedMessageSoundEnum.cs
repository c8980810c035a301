namespace PelviDor.Mobile.Business.Entities.Messaging
{
    /// <summary>
    /// Values are 1, 2 and 4 rather than consecutive numbers.
    /// </summary>
    public enum SelfGeneratedMessageSoundEnum
    {
        Urgent = 1,
        Normal = 2,
        None = 4,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Critical = 5,
        NoSound = 6,
    }
}
