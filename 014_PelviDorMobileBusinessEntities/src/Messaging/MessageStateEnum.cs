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
        Archived = 3
    }
}
