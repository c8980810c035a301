/*
 * Android implementation that composes a message by starting a chooser for an smsto intent from
 * the current top activity. Reading and notification methods return completed tasks without doing
 * any work, and GetSmsAsync yields an empty sequence for any folder.
 */
namespace JalvaNex.Plugins.Sms.Droid
{
    using Android.App;

    using Core;

    using MvvmCross;
    using MvvmCross.Logging;
    using MvvmCross.Platforms.Android;

    using System.Linq;
    using System.Threading.Tasks;

    public class SmsManager : ISmsManager
    {
        protected Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        public Task<System.Collections.Generic.IEnumerable<SmsMessage>> GetInboxSmsAsync() =>
            GetSmsAsync(SmsFolderEnum.Inbox);

        /// <summary>
        /// Returns an empty sequence for both Inbox and Outbox, so GetInboxSmsAsync is always empty
        /// too.
        /// </summary>
        public Task<System.Collections.Generic.IEnumerable<SmsMessage>> GetSmsAsync(SmsFolderEnum folder) =>
            Task.FromResult(Enumerable.Empty<SmsMessage>());

        public async Task SendSmsAsync(string recipient, string body = "")
        {
            if (string.IsNullOrEmpty(recipient))
            {
                PluginLog.Instance.Trace("Sms Plugin -> the recipient is empty; no sms will be sent.");
                return;
            }

            // For recipient 555 the URI becomes smsto:555.
            var smsUri = Android.Net.Uri.Parse("smsto:" + recipient);
            var smsIntent = new Android.Content.Intent(Android.Content.Intent.ActionSendto, smsUri);
            smsIntent.PutExtra("sms_body", string.IsNullOrEmpty(body) ? string.Empty : body);
            smsIntent.AddFlags(Android.Content.ActivityFlags.NewTask);

            // The top activity is looked up when the task runs, not when the intent is built.
            await Task.Run(() => CurrentActivity.StartActivity(Android.Content.Intent.CreateChooser(smsIntent, "Send SMS with...")));
        }

        public Task StartNotificationsAsync() =>
            Task.FromResult((object)null);

        public Task TerminateNotificationsAsync() =>
            Task.FromResult((object)null);
    }
}
