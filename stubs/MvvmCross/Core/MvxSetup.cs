// Replacement for MvvmCross written for this project: the portable part of the setup sequence
// (the platform half derives and adds the views container, the view dispatcher and the
// presenter).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Converters;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public enum MvxSetupState
    {
        Uninitialized,
        InitializingPrimary,
        InitializedPrimary,
        InitializingSecondary,
        Initialized
    }

    public interface IMvxSetup
    {
        void InitializePrimary();

        void InitializeSecondary();

        IEnumerable<Assembly> GetViewAssemblies();

        IEnumerable<Assembly> GetViewModelAssemblies();

        IEnumerable<Assembly> GetPluginAssemblies();

        MvxSetupState State { get; }
    }

    /// <summary>
    /// Primary: the IoC container, the default framework registrations and logging. Secondary:
    /// view model loader, plugin manager, value converters, the app (created, plugins loaded,
    /// Initialize), navigation, view model lookup, views container, view dispatcher, then
    /// <see cref="InitializeLastChance"/>. The start itself (IMvxAppStart) is run by the
    /// platform once setup is done.
    /// </summary>
    public abstract class MvxSetup : IMvxSetup
    {
        private IMvxLog _setupLog;

        public MvxSetupState State { get; private set; }

        protected IMvxLog SetupLog => _setupLog;

        public virtual Assembly ExecutableAssembly => GetType().Assembly;

        #region Primary

        public virtual void InitializePrimary()
        {
            if (State != MvxSetupState.Uninitialized)
            {
                throw new MvxException("Cannot start primary - as state already {0}", State);
            }

            State = MvxSetupState.InitializingPrimary;
            var iocProvider = InitializeIoC();
            RegisterDefaultSetupDependencies(iocProvider);
            _setupLog = InitializeLoggingServices();
            _setupLog?.Trace("Setup: Primary start");
            InitializeFirstChance();
            InitializePlatformServices();
            State = MvxSetupState.InitializedPrimary;
        }

        protected virtual IMvxIocOptions CreateIocOptions()
        {
            return new MvxIocOptions();
        }

        protected virtual IMvxIoCProvider InitializeIoC()
        {
            var iocProvider = MvxIoCProvider.Initialize(CreateIocOptions());
            iocProvider.RegisterSingleton<IMvxSetup>(this);
            return iocProvider;
        }

        /// <summary>
        /// The framework's defaults; all lazy, so an app may replace any of them afterwards.
        /// </summary>
        protected virtual void RegisterDefaultSetupDependencies(IMvxIoCProvider iocProvider)
        {
            var byNameLookup = new MvxViewModelByNameLookup();
            iocProvider.RegisterSingleton<IMvxViewModelByNameLookup>(byNameLookup);
            iocProvider.RegisterSingleton<IMvxViewModelByNameRegistry>(byNameLookup);
            iocProvider.RegisterSingleton<IMvxNameMapping>(CreateViewToViewModelNaming());
            iocProvider.LazyConstructAndRegisterSingleton<IMvxViewModelTypeFinder, MvxViewModelViewTypeFinder>();
            iocProvider.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            iocProvider.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
        }

        protected virtual IMvxNameMapping CreateViewToViewModelNaming()
        {
            return new MvxPostfixAwareViewToViewModelNameMapping("View", "Activity", "Fragment", "Page", "ViewController");
        }

        protected virtual IMvxLog InitializeLoggingServices()
        {
            var logProvider = CreateLogProvider();
            if (logProvider == null)
            {
                return null;
            }

            Mvx.IoCProvider.RegisterSingleton(logProvider);
            var globalLog = logProvider.GetLogFor("MvxLog");
            Mvx.IoCProvider.RegisterSingleton(globalLog);
            return logProvider.GetLogFor(GetType());
        }

        /// <summary>
        /// The console by default; a platform or app may log elsewhere.
        /// </summary>
        protected virtual IMvxLogProvider CreateLogProvider()
        {
            return new MvxTextWriterLogProvider();
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected virtual void InitializePlatformServices()
        {
        }

        #endregion

        #region Secondary

        public virtual void InitializeSecondary()
        {
            if (State != MvxSetupState.InitializedPrimary)
            {
                throw new MvxException("Cannot start secondary - as state is currently {0}", State);
            }

            State = MvxSetupState.InitializingSecondary;
            _setupLog?.Trace("Setup: Secondary start");
            var pluginManager = InitializePluginFramework();
            var app = CreateApp() ?? throw new MvxException("CreateApp returned no app");
            Mvx.IoCProvider.RegisterSingleton(app);
            Mvx.IoCProvider.RegisterSingleton<IMvxViewModelLocatorCollection>(app);
            InitializeViewModelTypeFinder();
            InitializeViewsContainer();
            InitializeViewDispatcher();
            LoadPlugins(pluginManager);
            InitializeApp(pluginManager, app);
            // As the binding builder does at last chance: converters may use what the app registers.
            InitializeValueConverters();
            InitializeViewLookup();
            InitializeLastChance();
            _setupLog?.Trace("Setup: Secondary end");
            State = MvxSetupState.Initialized;
        }

        protected virtual IMvxPluginManager InitializePluginFramework()
        {
            var pluginManager = CreatePluginManager();
            Mvx.IoCProvider.RegisterSingleton(pluginManager);
            return pluginManager;
        }

        protected virtual IMvxPluginManager CreatePluginManager()
        {
            return new MvxPluginManager(GetPluginConfiguration);
        }

        protected virtual IMvxPluginConfiguration GetPluginConfiguration(Type plugin)
        {
            return null;
        }

        /// <summary>
        /// Loads every [MvxPlugin] class of the plugin assemblies.
        /// </summary>
        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
            foreach (var assembly in GetPluginAssemblies())
            {
                foreach (var pluginType in SafeGetTypes(assembly)
                             .Where(t => t.IsClass && !t.IsAbstract && t.GetCustomAttributes(typeof(MvxPluginAttribute), false).Any()))
                {
                    pluginManager.EnsurePluginLoaded(pluginType);
                }
            }
        }

        /// <summary>
        /// This assembly and the app's assemblies that reference it: those loaded, and those that
        /// lie beside the app (on a phone the package loads them all; here .NET loads an assembly
        /// only when it's used, so they are loaded from the app's folder).
        /// </summary>
        public virtual IEnumerable<Assembly> GetPluginAssemblies()
        {
            var mvvmCrossAssembly = typeof(MvxPluginAttribute).Assembly;
            var mvvmCrossName = mvvmCrossAssembly.GetName().Name;
            LoadAssembliesBesideApp();
            var assemblies = new List<Assembly> { mvvmCrossAssembly };
            assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a != mvvmCrossAssembly
                            && a.GetReferencedAssemblies().Any(r => r.Name == mvvmCrossName)));
            return assemblies.Distinct().ToList();
        }

        private static void LoadAssembliesBesideApp()
        {
            var folder = AppContext.BaseDirectory;
            if (string.IsNullOrEmpty(folder) || !System.IO.Directory.Exists(folder))
            {
                return;
            }

            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            foreach (var path in System.IO.Directory.GetFiles(folder, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(path);
                    if (loaded.Contains(name.Name) || name.Name.StartsWith("System.", StringComparison.Ordinal)
                        || name.Name.StartsWith("Microsoft.", StringComparison.Ordinal))
                    {
                        continue;
                    }

                    Assembly.Load(name);
                    loaded.Add(name.Name);
                }
                catch (Exception)
                {
                    // Not a loadable .NET assembly (a native library): not a plugin either.
                }
            }
        }

        /// <summary>
        /// The registry bindings find converters in, filled from <see cref="ValueConverterAssemblies"/>.
        /// </summary>
        protected virtual void InitializeValueConverters()
        {
            var registry = new MvxValueConverterRegistry();
            foreach (var assembly in ValueConverterAssemblies.Distinct())
            {
                registry.AddOrOverwriteFrom(assembly);
            }

            Mvx.IoCProvider.RegisterSingleton<IMvxValueConverterLookup>(registry);
            Mvx.IoCProvider.RegisterSingleton<IMvxValueConverterRegistry>(registry);
        }

        /// <summary>
        /// The view model and view assemblies (a List, which an override may add to).
        /// </summary>
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                var toReturn = new List<Assembly>();
                toReturn.AddRange(GetViewModelAssemblies());
                toReturn.AddRange(GetViewAssemblies());
                return toReturn;
            }
        }

        protected abstract IMvxApplication CreateApp();

        /// <summary>
        /// The app loads its plugins and runs Initialize (its registrations and app start).
        /// </summary>
        protected virtual void InitializeApp(IMvxPluginManager pluginManager, IMvxApplication app)
        {
            app.LoadPlugins(pluginManager);
            app.Initialize();
        }

        /// <summary>
        /// The assemblies of the app's view models: the app's assembly.
        /// </summary>
        public virtual IEnumerable<Assembly> GetViewModelAssemblies()
        {
            IMvxApplication app = null;
            Mvx.IoCProvider?.TryResolve(out app);
            var assembly = app?.GetType().Assembly;
            return assembly == null ? new Assembly[0] : new[] { assembly };
        }

        public virtual IEnumerable<Assembly> GetViewAssemblies()
        {
            return new[] { ExecutableAssembly };
        }

        protected virtual void InitializeViewModelTypeFinder()
        {
            var registry = Mvx.IoCProvider.Resolve<IMvxViewModelByNameRegistry>();
            foreach (var assembly in GetViewModelAssemblies().Distinct())
            {
                registry.AddAll(assembly);
            }
        }

        protected virtual void InitializeViewsContainer()
        {
            var container = CreateViewsContainer();
            if (container != null)
            {
                Mvx.IoCProvider.RegisterSingleton(container);
            }
        }

        /// <summary>
        /// The platform's views container (which view shows which view model).
        /// </summary>
        protected abstract IMvxViewsContainer CreateViewsContainer();

        protected virtual void InitializeViewDispatcher()
        {
            var dispatcher = CreateViewDispatcher();
            if (dispatcher == null)
            {
                return;
            }

            Mvx.IoCProvider.RegisterSingleton(dispatcher);
            Mvx.IoCProvider.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
            Mvx.IoCProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(dispatcher);
        }

        /// <summary>
        /// The platform's view dispatcher (hands requests to its presenter).
        /// </summary>
        protected abstract IMvxViewDispatcher CreateViewDispatcher();

        /// <summary>
        /// Adds each view of the view assemblies to the views container, under the view model
        /// the type finder gives for it.
        /// </summary>
        protected virtual void InitializeViewLookup()
        {
            if (!Mvx.IoCProvider.TryResolve(out IMvxViewsContainer container))
            {
                return;
            }

            var finder = Mvx.IoCProvider.Resolve<IMvxViewModelTypeFinder>();
            var lookup = new Dictionary<Type, Type>();
            foreach (var assembly in GetViewAssemblies().Distinct())
            {
                foreach (var viewType in SafeGetTypes(assembly).Where(t => typeof(IMvxView).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
                {
                    var viewModelType = finder.FindTypeOrNull(viewType);
                    if (viewModelType != null && !lookup.ContainsKey(viewModelType))
                    {
                        lookup[viewModelType] = viewType;
                    }
                }
            }

            container.AddAll(lookup);
        }

        protected virtual void InitializeLastChance()
        {
        }

        #endregion

        protected static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }
    }
}
