using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Application.Core.Models.PlanRoute
{
    /// <summary>
    /// <see cref="ProviderTypeEnum"/> defines the types of employment relationship.
    /// </summary>
    public enum ProviderTypeEnum
    {
        /// <summary>
        /// None
        /// </summary>
        [StringValue("")]
        None,

        /// <summary>
        /// Network Employed
        /// </summary>
        [StringValue("R")]
        NetworkEmployed,

        /// <summary>
        /// Network Employed Outsider
        /// </summary>
        [StringValue("A")]
        NetworkEmployedOutsider,

        /// <summary>
        /// Franchise
        /// </summary>
        [StringValue("F")]
        Franchise
    }
}
