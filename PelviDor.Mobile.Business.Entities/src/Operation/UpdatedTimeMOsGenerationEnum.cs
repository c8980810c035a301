using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Only the first StringValue, a one-letter code, is filled in. Always is "S" and Never is "N".
    /// </summary>
    public enum UpdatedTimeMOsGenerationEnum
    {
        [StringValue("S", "")]
        Always,
        [StringValue("N", "")]
        Never,
        [StringValue("H", "")]
        Hourly,
        [StringValue("D", "")]
        Daily,
        [StringValue("C", "")]
        OnTimeUpdate,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NeverOnSyncOrErrorOrMinuteCheck = 5,
        AutomaticCheckingWithErrors = 6,
        MinuteCheckingNever = 7,
    }
}
