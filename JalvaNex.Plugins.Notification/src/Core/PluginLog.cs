namespace JalvaNex.Plugins.Notification.Core
{
    using MvvmCross;
    using MvvmCross.Logging;

    internal static class PluginLog
    {
        /// <summary>
        /// Resolves the logger on each access and tags it "NotificationPlugin"; null while no log
        /// provider is registered.
        /// </summary>
        internal static IMvxLog Instance
        {
            get
            {
                IMvxLogProvider provider = null;
                return (Mvx.IoCProvider?.TryResolve(out provider) ?? false) ? provider.GetLogFor("NotificationPlugin") : null;
            }
        }
    }
}
