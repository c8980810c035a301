using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The one-character StringValue is the code stored for each rating.
    /// </summary>
    public enum ServiceSatisfactionEnum
    {
        [StringValue("¡")]
        Unknown = 0,
        [StringValue("J")]
        Good,
        [StringValue("K")]
        Average,
        [StringValue("L")]
        Bad,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Poor = 4,
    }
}
