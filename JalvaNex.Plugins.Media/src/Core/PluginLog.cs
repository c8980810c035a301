/*
 * Resolves a logger named "MediaPlugin" from the MvvmCross container anew on every access.
 */
using JalvaNex.Plugins.Media.Core;
using MvvmCross;
using MvvmCross.Logging;

namespace JalvaNex.Plugins.Media.Core
{
    static class PluginLog
    {
        internal static IMvxLog Instance { get { return Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("MediaPlugin"); } }
    }
}
