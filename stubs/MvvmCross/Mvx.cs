// Replacement for MvvmCross written for this project: the static entry point to the IoC container.
using MvvmCross.Base;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// Static access to the IoC container. <see cref="IoCProvider"/> is null until
    /// <see cref="MvxIoCProvider.Initialize"/> (or the setup sequence) has created the container.
    /// </summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider => MvxSingleton<IMvxIoCProvider>.Instance;
    }
}
