using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Messaging
{
    /// <summary>
    /// Unknown is -1 so it never collides with a real state, which starts at 1.
    /// </summary>
    public enum MessageStateEnum
    {
        [StringValue("Unknown")]
        Unknown = -1,
        [StringValue("No leído")]
        Unread = 1,
        [StringValue("Leído")]
        Read = 2,
        [StringValue("Archivado")]
        Archived = 3,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Canceled = 4,
        New = 5,
        Closed = 6,
        Draft = 7,
        RECIBIDO = Read,
        LEIDO = Read,
    }
}
