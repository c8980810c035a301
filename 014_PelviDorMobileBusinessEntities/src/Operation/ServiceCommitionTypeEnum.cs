using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// None has empty codes. The second StringValue text is empty for every member.
    /// </summary>
    public enum ServiceCommitionTypeEnum
    {
        [StringValue("", "")]
        None,
        [StringValue("N", "")]
        Source,
        [StringValue("S", "")]
        Target,
    }
}
