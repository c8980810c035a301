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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Poor = 4,
    }
}
