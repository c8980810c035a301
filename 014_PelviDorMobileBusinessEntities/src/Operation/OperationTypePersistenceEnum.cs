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
    }
}
