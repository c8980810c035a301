// Stand-in for MvvmCross's Android platform written for this project: the Android setup sequence
// (on the portable MvxSetup of stubs/MvvmCross), run once per process from the splash activity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core;
using MvvmCross.IoC;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Core
{
    public abstract class MvxAndroidSetup : MvxSetup, IMvxAndroidGlobals
    {
        private Context _applicationContext;
        private IMvxAndroidViewPresenter _presenter;

        public virtual void PlatformInitialize(Context applicationContext)
        {
            _applicationContext = applicationContext?.ApplicationContext ?? applicationContext;
        }

        public Context ApplicationContext => _applicationContext ?? global::Android.App.Application.Context;

        public virtual string ExecutableNamespace => ExecutableAssembly.GetName().Name;

        protected override void InitializeFirstChance()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidGlobals>(this);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAndroidCurrentTopActivity, MvxAndroidCurrentTopActivity>();
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.Platforms.Android.Binding.ResourceHelpers.IMvxAppResourceTypeFinder>(
                new MvvmCross.Platforms.Android.Binding.ResourceHelpers.MvxAppResourceTypeFinder(ExecutableAssembly));
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.Base.IMvxResourceLoader>(new MvvmCross.Plugin.ResourceLoader.Platforms.Android.MvxAndroidResourceLoader());
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.UI.IMvxNativeColor>(new MvvmCross.Plugin.Color.Platforms.Android.MvxAndroidColor());
            Mvx.IoCProvider.RegisterSingleton<MvvmCross.Plugin.PhoneCall.IMvxPhoneCallTask>(new MvvmCross.Plugin.PhoneCall.Platforms.Android.MvxPhoneCallTask());
            base.InitializeFirstChance();
        }

        protected sealed override IMvxViewsContainer CreateViewsContainer()
        {
            var container = CreateViewsContainer(ApplicationContext);
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewsContainer>(container);
            return container;
        }

        protected virtual IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext)
        {
            return new MvxAndroidViewsContainer(applicationContext);
        }

        protected IMvxAndroidViewPresenter Presenter => _presenter ?? (_presenter = CreateViewPresenter());

        protected virtual IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MvxAndroidViewPresenter(AndroidViewAssemblies);
        }

        protected override IMvxViewDispatcher CreateViewDispatcher()
        {
            var presenter = Presenter;
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
            return new MvxAndroidViewDispatcher(presenter);
        }

        /// <summary>The assemblies whose views the layouts name (a list that overrides add to).</summary>
        protected virtual IEnumerable<Assembly> AndroidViewAssemblies => new List<Assembly>
        {
            typeof(global::Android.Views.View).Assembly,
            typeof(MvvmCross.Platforms.Android.Binding.Views.MvxListView).Assembly,
            GetType().Assembly
        };

        protected override IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                var assemblies = new List<Assembly>();
                assemblies.AddRange(GetViewModelAssemblies());
                assemblies.AddRange(GetViewAssemblies());
                return assemblies;
            }
        }

        protected override void InitializeLastChance()
        {
            // The registry starts empty and only FillTargetFactories adds to it, so none of
            // MvvmCross's built-in Android view bindings, such as Text or Click, exist here. In
            // MvvmCross the Android binding builder registers those.
            var registry = new MvxTargetBindingFactoryRegistry();
            Mvx.IoCProvider.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            FillTargetFactories(registry);
            base.InitializeLastChance();
        }

        /// <summary>Registers the custom target bindings of the app's views.</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }
    }

    /// <summary>Setup of an app with one application class.</summary>
    public class MvxAndroidSetup<TApplication> : MvxAndroidSetup
        where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp() => Mvx.IoCProvider.IoCConstruct<TApplication>();

        public override IEnumerable<Assembly> GetViewModelAssemblies() => new[] { typeof(TApplication).Assembly };
    }

    /// <summary>Creates the app's Setup (the subclass of MvxAndroidSetup in the app's assembly) and runs it once.</summary>
    public class MvxAndroidSetupSingleton : MvxSetupSingleton
    {
        private static Type _setupType;
        private Context _applicationContext;
        private Assembly _appAssembly;

        /// <summary>
        /// The assemblies argument is ignored in this stub and only the setup type is recorded.
        /// MvvmCross passes the assemblies on together with the type.
        /// </summary>
        public static void RegisterSetupType<TMvxSetup>(params Assembly[] assemblies)
            where TMvxSetup : MvxAndroidSetup
        {
            _setupType = typeof(TMvxSetup);
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            return EnsureSingletonAvailable(applicationContext, null);
        }

        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext, Assembly appAssembly)
        {
            var instance = Instance as MvxAndroidSetupSingleton;
            if (instance == null)
            {
                instance = new MvxAndroidSetupSingleton();
            }

            instance._applicationContext = instance._applicationContext ?? applicationContext;
            instance._appAssembly = instance._appAssembly ?? appAssembly ?? applicationContext?.GetType().Assembly;
            return instance;
        }

        protected override IMvxSetup CreateSetupInstance()
        {
            var setupType = _setupType ?? FindSetupType();
            if (setupType == null)
            {
                throw new Exceptions.MvxException("Could not find a Setup class (a subclass of MvxAndroidSetup) in the app");
            }

            var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType);
            setup.PlatformInitialize(_applicationContext);
            return setup;
        }

        private Type FindSetupType()
        {
            var candidates = new List<Assembly>();
            if (_appAssembly != null)
            {
                candidates.Add(_appAssembly);
            }

            candidates.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            foreach (var assembly in candidates.Distinct())
            {
                var type = SafeGetTypes(assembly).FirstOrDefault(t => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && t.GetConstructor(Type.EmptyTypes) != null);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        private static IEnumerable<Type> SafeGetTypes(Assembly assembly)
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

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidViewsContainer : IMvxViewsContainer
    {
    }

    public class MvxAndroidViewsContainer : MvxViewsContainer, IMvxAndroidViewsContainer
    {
        public MvxAndroidViewsContainer(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        protected Context ApplicationContext { get; }
    }
}
