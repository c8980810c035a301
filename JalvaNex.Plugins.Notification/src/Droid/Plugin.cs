using JalvaNex.Plugins.Notification.Core;
using MvvmCross;
using MvvmCross.Plugin;

namespace JalvaNex.Plugins.Notification.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            // One shared service carries every message of the app, so all its parts see the same
            // subscriptions.
            Mvx.IoCProvider.RegisterSingleton<INotificationService>(new NotificationService());
        }
    }
}
