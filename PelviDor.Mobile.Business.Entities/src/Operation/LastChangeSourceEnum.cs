using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Only the first StringValue text is filled in. Every member has an empty second text.
    /// </summary>
    public enum LastChangeSourceEnum
    {
        [StringValue("F","")]
        Franchise = 0,
        [StringValue("T","")]
        Terminal = 1,
        [StringValue("A", "")]
        NonDocumentedOnServer = 2,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Received = 3,
        Mobile = 4,
        Server = 5,
        App = 6,
        ALVIVO = 7,
        Alvivo = 8,
        WebSync = 9,
        Officer = 10,
        NewAssignment = 11,
        Synchronization = 12,
    }
}
