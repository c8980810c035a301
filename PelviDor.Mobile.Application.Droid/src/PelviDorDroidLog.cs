/*
 * Holds one shared logger, resolved from the MvvmCross log provider when the class is first used.
 */
using MvvmCross;
using MvvmCross.Logging;

namespace PelviDor.Mobile.Application.Droid
{
    internal static class PelviDorDroidLog
    {
        internal static IMvxLog Instance { get; } = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("PelviDor.Droid.Log");
    }
}
