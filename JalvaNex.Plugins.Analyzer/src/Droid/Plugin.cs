/*
 * MvvmCross plugin entry point that, when loaded, registers the Android analyzer as the single
 * shared IAnalyzer in the IoC container.
 */
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using JalvaNex.Plugins.Analyzer.Core;
using JalvaNex.Plugins.Analyzer.Droid;

namespace JalvaNex.Plugins.Analyzer.Droid
{
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IAnalyzer, Droid.Analyzer>();
        }
    }
}
