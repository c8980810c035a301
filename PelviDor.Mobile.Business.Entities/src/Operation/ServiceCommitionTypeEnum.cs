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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NoCobrar = 3,
        Destino = 4,
        Maritime = 5,
    }
}
