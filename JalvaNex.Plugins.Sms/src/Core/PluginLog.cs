/*
 * Resolves a logger named SmsPlugin from the IoC container on every access.
 */
namespace JalvaNex.Plugins.Sms.Core
{
    using MvvmCross.Logging;

    using MvvmCross;

    internal static class PluginLog
    {
        internal static IMvxLog Instance => Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("SmsPlugin");
    }
}
