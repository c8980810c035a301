using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Messaging
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so reordering changes them.
    /// </summary>
    public enum MessageSourceEnum
    {
        BackOffice,
        DeviceApp,
        DeviceUser,
        MobileOperator,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Central = 4,
        BBDD = 5,
        System = 6,
        Service = 7,
        MM = 8,
        Mobile = 9,
    }
}
