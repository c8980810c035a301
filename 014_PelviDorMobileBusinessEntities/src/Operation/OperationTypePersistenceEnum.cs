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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Temporal = 2,
    }
}
