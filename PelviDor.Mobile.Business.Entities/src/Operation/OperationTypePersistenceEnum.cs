using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The one-letter StringValue is the persisted code for each member.
    /// </summary>
    public enum OperationTypePersistenceEnum
    {
        [StringValue("T")]
        Temporary = 0,
        [StringValue("P")]
        Persistent = 1,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Temporal = Temporary,
    }
}
