/*
 * Read state of a message; Read is the zero default.
 */
namespace JalvaNex.Plugins.Sms.Core
{
    public enum SmsStateEnum
    {
        Read = 0,
        UnRead = 1,
    }
}
