using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Application.Core.Models.PlanRoute
{
    /// <summary>
    /// <see cref="MerchandiseTypeEnum"/> defines the merchandise type for plan route
    /// </summary>
    public enum MerchandiseTypeEnum
    {
        /// <summary>
        /// None
        /// </summary>
        [StringValue("")]
        None,

        /// <summary>
        /// Night
        /// </summary>
        [StringValue("N")]
        Night,

        /// <summary>
        /// Daytime
        /// </summary>
        [StringValue("D")]
        Daytime
    }
}
