/*
 * Exposes one shared MvvmCross logger named PelviDorCore, resolved from the IoC provider when the
 * class is initialized, so the log provider must already be registered by then.
 */
using MvvmCross;
using MvvmCross.Logging;

namespace PelviDor.Mobile.Application.Core
{
    internal static class PelviDorCoreLog
    {
        internal static IMvxLog Instance { get; } = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("PelviDorCore");
    }
}
