using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin;

namespace PelviDor.Mobile.Plugins.Timer
{
    /// <summary>
    /// Registers <see cref="ITimer"/>: every resolve gets a new timer.
    /// </summary>
    [MvxPlugin]
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterType<ITimer, Timer>();
        }
    }
}
