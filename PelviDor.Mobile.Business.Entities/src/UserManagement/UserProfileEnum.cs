using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using System;

namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// Bit flags, so a user can hold several profiles at once, for example MessengerUser |
    /// PlatformUser = 18. Test membership with HasFlag or a bitwise AND rather than equality.
    /// </summary>
    [Flags]
    public enum UserProfileEnum
    {
        Internal = 1, //Me dicen express
        MessengerUser = 2,
        PointMaticUser = 4,
        PointCornerUser = 8,
        PlatformUser = 16,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        INVALID = 0x20,
        Crossing = 0x40,
    }
}
