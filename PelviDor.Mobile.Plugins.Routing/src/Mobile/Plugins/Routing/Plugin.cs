using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using PelviDor.Mobile.Plugins.Routing.Service;

namespace PelviDor.Mobile.Plugins.Routing
{
    /// <summary>
    /// Registers <see cref="IRouting"/> as a lazy singleton, so LatestOptimizeStatus is the one of the
    /// last optimization of the app.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRouting, RoutingService>();
        }
    }
}
