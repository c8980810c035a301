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
        MobileOperator
    }
}
