using JalvaNex.Libraries.Core.Services.ApplicationContext;
using MvvmCross;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Core
{
    /// <summary>
    /// Base of the applications built on the library: its <see cref="Initialize"/> registers the
    /// services the library's view models use, before the application registers its own.
    /// </summary>
    public class Application : MvxApplication
    {
        /// <summary>
        /// Registers the library's services: the application context service that keeps the
        /// contexts (options and tags) of the view models shown.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IApplicationContextService, ApplicationContextService>();
        }
    }
}
