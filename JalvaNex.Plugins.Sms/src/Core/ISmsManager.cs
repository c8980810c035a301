/*
 * Declares the SMS operations a platform implementation provides, plus the folder enum that
 * GetSmsAsync takes to choose which stored messages it returns.
 */
namespace JalvaNex.Plugins.Sms.Core
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface ISmsManager
    {
        //operations
        Task<IEnumerable<SmsMessage>> GetInboxSmsAsync();

        Task<IEnumerable<SmsMessage>> GetSmsAsync(SmsFolderEnum folder);

        Task SendSmsAsync(string recipient, string body = "");

        Task StartNotificationsAsync();

        Task TerminateNotificationsAsync();
    }

    public enum SmsFolderEnum
    {
        Inbox,
        Outbox
    }
}
