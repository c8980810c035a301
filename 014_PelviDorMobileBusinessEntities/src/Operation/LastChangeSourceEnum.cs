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
        NonDocumentedOnServer = 2
    }
}
