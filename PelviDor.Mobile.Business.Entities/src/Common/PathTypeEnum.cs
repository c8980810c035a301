using JalvaNex.Libraries.Utilities.Attributes;
using MvvmCross;
using MvvmCross.Localization;

namespace PelviDor.Mobile.Business.Entities.Common
{
    /// <summary>
    /// Unknown is value 0, so an unset PathTypeEnum reads as Unknown.
    /// </summary>
    public enum PathTypeEnum
    {
        [StringValue("<::: INVALID :::>")]
        Unknown,
        [StringValue("Default")]
        Default,
        [StringValue("Alternative")]
        Alternative,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        None = 3,
    }
}
