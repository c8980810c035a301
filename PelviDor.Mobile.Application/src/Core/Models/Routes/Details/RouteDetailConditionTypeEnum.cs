using JalvaNex.Libraries.Utilities.Attributes;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Models.Routes.Details
{
    /// <summary>
    /// <see cref="RouteDetailConditionTypeEnum"/> Value of each condition
    /// that can be have and need to treat.
    /// </summary>
    public enum RouteDetailConditionTypeEnum
    {
        /// <summary>
        /// Compromised ribbon value.
        /// </summary>
        CompromisedRibbon,
        /// <summary>
        /// Plate no match value.
        /// </summary>
        PlateDoesNotMatch,
        /// <summary>
        /// Bad state value.
        /// </summary>
        BadStateVehicle,
        /// <summary>
        /// Incorrect corporate image value.
        /// </summary>
        IncorrectCorporateImage,
        /// <summary>
        /// Did not go to platform value.
        /// </summary>
        DidNotGoToPlatform
    }
}
