// Replacement for MvvmCross written for this project: the app object and its start.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Plugin;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLocatorCollection
    {
        IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
    }

    public interface IMvxApplication : IMvxViewModelLocatorCollection
    {
        void LoadPlugins(IMvxPluginManager pluginManager);

        void Initialize();

        Task Startup();

        void Reset();
    }

    /// <summary>
    /// The portable app: the setup calls <see cref="Initialize"/>, where the app registers its
    /// services and its start (<see cref="RegisterCustomAppStart{TMvxAppStart}"/>).
    /// </summary>
    public class MvxApplication : IMvxApplication
    {
        private IMvxViewModelLocator _defaultLocator;

        protected IMvxViewModelLocator DefaultLocator => _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator());

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }

        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual Task Startup()
        {
            return Task.CompletedTask;
        }

        public virtual void Reset()
        {
        }

        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            return DefaultLocator;
        }

        protected void RegisterCustomAppStart<TMvxAppStart>()
            where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }

        protected void RegisterAppStart<TViewModel>()
            where TViewModel : IMvxViewModel
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, MvxAppStart<TViewModel>>();
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.IoCProvider.RegisterSingleton(appStart);
        }

        protected IEnumerable<Type> CreatableTypes()
        {
            return CreatableTypes(GetType().Assembly);
        }

        protected IEnumerable<Type> CreatableTypes(Assembly assembly)
        {
            // Assembly.GetTypes throws ReflectionTypeLoadException when any type of the assembly
            // fails to load, and here that exception reaches the caller, whereas MvvmCross's
            // CreatableTypes catches it.
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).Any());
        }
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);

        Task StartAsync(object hint = null);

        bool IsStarted { get; }

        void ResetStart();
    }

    /// <summary>
    /// Runs once: the app's Startup, then the navigation to the first view model.
    /// </summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        protected readonly IMvxNavigationService NavigationService;

        protected readonly IMvxApplication Application;

        private int _startHasCommenced;

        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            NavigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
        }

        public void Start(object hint = null)
        {
            StartAsync(hint).GetAwaiter().GetResult();
        }

        public async Task StartAsync(object hint = null)
        {
            if (Interlocked.CompareExchange(ref _startHasCommenced, 1, 0) == 1)
            {
                return;
            }

            var applicationHint = await ApplicationStartup(hint).ConfigureAwait(false);
            await NavigateToFirstViewModel(applicationHint).ConfigureAwait(false);
        }

        protected abstract Task NavigateToFirstViewModel(object hint = null);

        protected virtual async Task<object> ApplicationStartup(object hint = null)
        {
            await Application.Startup().ConfigureAwait(false);
            return hint;
        }

        public virtual bool IsStarted => _startHasCommenced != 0;

        public virtual void ResetStart()
        {
            Reset();
            Interlocked.Exchange(ref _startHasCommenced, 0);
        }

        protected virtual void Reset()
        {
            Application.Reset();
        }
    }

    public class MvxAppStart<TViewModel> : MvxAppStart
        where TViewModel : IMvxViewModel
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            try
            {
                await NavigationService.Navigate<TViewModel>().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                throw exception.MvxWrap("Problem navigating to ViewModel {0}", typeof(TViewModel).Name);
            }
        }
    }

    public class MvxAppStart<TViewModel, TParameter> : MvxAppStart
        where TViewModel : IMvxViewModel<TParameter>
    {
        public MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
            : base(application, navigationService)
        {
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            try
            {
                await NavigationService.Navigate<TViewModel, TParameter>((TParameter)hint).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                throw exception.MvxWrap("Problem navigating to ViewModel {0}", typeof(TViewModel).Name);
            }
        }
    }
}
