/*
 * Configures how the Android app starts up under MvvmCross, through framework override hooks. It
 * creates the core application and routes unhandled exceptions to fatal logging. It registers
 * platform services, scanner repositories, extra view and converter assemblies, custom binding
 * factories, the view presenter and the barcode scanner providers. In its final initialization
 * step it clears the default web proxy and chooses the bootstrapper's Initial or Splash mode from
 * the top activity's class name. It then starts geofencing when Google Play Services are present
 * and subscribes to the general-configuration-loaded message. When that message arrives, the
 * current server channel supplies the Firebase options, and the push token is saved to
 * preferences.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Firebase;
using Firebase.Iid;
using Microsoft.AppCenter.Distribute;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Barcode.Droid.Bluetooth;
using JalvaNex.Plugins.Barcode.Droid.Datawedge;
using JalvaNex.Plugins.Barcode.Scanners;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Application.Core;
using PelviDor.Mobile.Application.Droid.Controls.Bindings;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Controls.Views.Maps;
using PelviDor.Mobile.Application.Droid.Controls.Views.PlannedRouteMaps;
using PelviDor.Mobile.Application.Droid.Controls.Views.SolveDirectionFragmentViewPager;
using PelviDor.Mobile.Application.Droid.Converters;
using PelviDor.Mobile.Application.Droid.Scanner;
using PelviDor.Mobile.Application.Droid.Scanner.Datalogic;
using PelviDor.Mobile.Application.Droid.Scanner.Unitech;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Logic;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.StateNotifications;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.GpsExtended.Geofencing;
using JalvaNex.Libraries.Droid.Setup;
using MvvmCross;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Newtonsoft.Json;
using SignaturePad.Android;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Droid
{

    public class Setup : AndroidSetup
    {
        /// <summary>
        /// Stores the token returned when InitializeLastChance subscribes to the
        /// general-configuration-loaded message; nothing else in this class reads it.
        /// </summary>
        private SubscriptionToken _generalConfigurationLoadedToken;

        /// <summary>
        /// Resolved from the IoC container on every access rather than cached, so the notification
        /// service must already be registered when InitializeLastChance runs.
        /// </summary>
        protected INotificationService NotificationManager => Mvx.IoCProvider.Resolve<INotificationService>();

        /// <summary>
        /// Resolves the activity tracker again on each read, so two reads can return different
        /// activities if the top activity changes in between.
        /// </summary>
        protected Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        /// <summary>
        /// Lower-case fragments that SetInitializationMode looks for inside the lower-cased top
        /// activity class name; any match selects the Initial mode, and no match selects Splash.
        /// </summary>
        private List<string> _initialActivities = new List<string> { "splashscreen", "loginview", "initializationview", "configurationview"};

        public Setup()
        {
            Android.Util.Log.Error("PelviDor.Business.Logic", "AlvivoSetup Constr");
        }

        /// <summary>
        /// Both unhandled-exception handlers are attached before the core App is created, so
        /// exceptions thrown while the remaining setup steps run reach fatal logging.
        /// </summary>
        protected override IMvxApplication CreateApp()
        {
            // Covers managed exceptions that reach the current AppDomain unhandled.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Covers exceptions raised through the Android runtime bridge, which the AppDomain
            // handler alone may not see.
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            return new Core.App();
        }

        /// <summary>
        /// Runs the app-specific steps before the base class finishes: proxy, then initialization
        /// mode, then geofencing, then the subscription. The subscription is made here so the
        /// configuration-loaded message can be received once the rest of startup publishes it.
        /// </summary>
        protected override void InitializeLastChance()
        {
            SetupDefaultWebProxy();
            SetInitializationMode();
            SetGeofencing();
            // Every published message of this type calls OnGeneralConfigurationLoadedAsync; a
            // repeat does not initialize Firebase again, because ConfigureFirebase returns early
            // once an app exists.
            _generalConfigurationLoadedToken = NotificationManager.Subscribe<NotificationGeneralConfigurationLoadedMessage>(async (arg) => await OnGeneralConfigurationLoadedAsync(arg));

            base.InitializeLastChance();
        }

        /// <summary>
        /// Starts geofencing only when Google Play Services report Success; any other availability
        /// result is just logged, and geofencing stays uninitialized.
        /// </summary>
        private void SetGeofencing()
        {
            var availability = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(ApplicationContext);
            if (availability == ConnectionResult.Success)
            {
                // The returned initialization task is not awaited, so setup carries on while the
                // geofencing manager initializes with the registered listener.
                Mvx.IoCProvider.Resolve<IGeofencingManager>()
                    .InitializeAsync(Mvx.IoCProvider.Resolve<IGeofencingListener>());
            }
            else
            {
                // The availability result code is written into the message so the exact reason can
                // be read from the log.
                LoggingManager.Instance.InfoAsync($"The Google Play Services aren't available therefore the geofencing won't work. ({availability})");
            }
        }

        /// <summary>
        /// Finds the class name of the task's top activity and maps it to an initialization mode
        /// for the business logic bootstrapper. If the lookup throws, for example because there is
        /// no task at index zero, the catch logs the error and SetInitializationMode is never
        /// called, so the bootstrapper keeps whatever mode it already had.
        /// </summary>
        private void SetInitializationMode()
        {
            // Only used as the label in the error log below.
            string currentMethodName = "GetCurrentTopActivity";
            try
            {
                var activityManager = (ActivityManager)ApplicationContext.GetSystemService(Context.ActivityService);
                string topActivityClassName = "";
#pragma warning disable CA1416 // Validar la compatibilidad de la plataforma
                // API level 21 and lower read the top activity through GetRunningTasks(1); later
                // levels use the first entry of AppTasks. Both names are lower-cased so they can
                // be compared with the lower-case fragments.
                if (Build.VERSION.SdkInt <= BuildVersionCodes.Lollipop)
                {
                    topActivityClassName = activityManager.GetRunningTasks(1)[0].TopActivity.ClassName.ToLower();
                }
                else
                {
                    topActivityClassName = activityManager.AppTasks[0].TaskInfo.TopActivity.ClassName.ToLower();
                }
                LoggingManager.Instance.InfoAsync("Setup.InitializeLastChance -> TopActivity: {0}", topActivityClassName);

                // Substring match, not equality. Example: a top class name "x.y.loginview"
                // contains "loginview", so the mode is Initial; "x.y.mainview" matches no
                // fragment, so the mode is Splash.
                var mode = _initialActivities.Any(a => topActivityClassName.Contains(a)) ? AppInitializeModeEnum.Initial : AppInitializeModeEnum.Splash;
                Mvx.IoCProvider.Resolve<IBusinessLogicBootstrapper>().SetInitializationMode(mode);
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex, "Setup.InitializeLastChance: {0}", currentMethodName);
            }
#pragma warning restore CA1416 // Validar la compatibilidad de la plataforma
        }

        /// <summary>
        /// Setting the .NET default proxy to null makes WebRequest-based calls connect directly,
        /// without any system proxy.
        /// </summary>
        private static void SetupDefaultWebProxy()
        {
            WebRequest.DefaultWebProxy = null;
        }

        /// <summary>
        /// Supplies the app's own views container instead of the default one, which controls how
        /// view models are associated with Android views.
        /// </summary>
        protected override IMvxAndroidViewsContainer CreateViewsContainer(Context applicationContext)
        {
            return new ALVIVOViewsContainer(applicationContext);
        }

        /// <summary>
        /// Extends the base assembly list so value converters defined in these three assemblies are
        /// discovered by type. This relies on the base property returning a List&lt;Assembly&gt;:
        /// the `as` cast gives null for any other type, and the Add calls would then throw.
        /// </summary>
        protected override IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                var assemblies = base.ValueConverterAssemblies as List<Assembly>;
                assemblies.Add(typeof(MvxLanguageConverter).Assembly);
                assemblies.Add(typeof(ServiceSatisfactionEnum2DrawableValueConverter).Assembly);
                assemblies.Add(typeof(AssignmentIsComplete2ColorValueConverter).Assembly);
                return assemblies;
            }
        }

        /// <summary>
        /// Adds the RecyclerView support assembly so MvxRecyclerView can be created from layout
        /// XML; it relies on the base returning a List&lt;Assembly&gt;, as ValueConverterAssemblies
        /// does.
        /// </summary>
        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                var assemblies = base.AndroidViewAssemblies as List<Assembly>;
                assemblies.Add(typeof(MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView).Assembly);
                return assemblies;
            }
        }



        /// <summary>
        /// The base defaults are registered first, then each custom factory maps a (view type,
        /// binding property name) pair to the target binding that applies the value. The same
        /// property name, such as ItemsSource, Text or CustomError, is registered for several view
        /// types and kept apart by the generic view type.
        /// </summary>
        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);

            // The MultiAutoCompleteTextViewLayout factories let layouts bind data source, hint,
            // text, length, focus, error and display options of that composite control, each
            // through its own target binding class.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteDataSource", multiAutoCompleteTextViewLayout => new MultiAutoCompleteDataSourceBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteHint", multiAutoCompleteTextViewLayout => new MultiAutoCompleteHintBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteText", multiAutoCompleteTextViewLayout => new MultiAutoCompleteTextBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteMaxLength", multiAutoCompleteTextViewLayout => new MultiAutoCompleteMaxLengthBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteClickChangeAllText", multiAutoCompleteTextViewLayout => new MultiAutoCompleteClickChangeAllTextBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteDisableEditText", multiAutoCompleteTextViewLayout => new MultiAutoCompleteDisableEditTextBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteErrorMessage", multiAutoCompleteTextViewLayout => new MultiAutoCompleteErrorMessageBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteMultiline", multiAutoCompleteTextViewLayout => new MultiAutoCompleteMultilineBinding(multiAutoCompleteTextViewLayout)));

            // This property name drops the MultiAutoComplete prefix the other entries for this
            // control use, so layouts must bind it exactly as BlockJsonCharacter.
            registry.RegisterFactory(
               new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                   "BlockJsonCharacter", multiAutoCompleteTextViewLayout => new MultiAutoCompleteBlockJsonCaracterBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "MultiAutoCompleteHasFocus", multiAutoCompleteTextViewLayout => new MultiAutoCompleteHasFocusBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "NumberInputType", multiAutoCompleteTextViewLayout => new MultiAutoCompleteNumberInputTypeBinding(multiAutoCompleteTextViewLayout)));

            registry.RegisterFactory(
               new MvxCustomBindingFactory<MultiAutoCompleteTextViewLayout>(
                    "IsBold", multiAutoCompleteTextViewLayout => new MultiAutoCompleteIsBoldBinding(multiAutoCompleteTextViewLayout)));

            // Exposes whether the signature pad is empty as a bindable property.
            registry.RegisterFactory(
               new MvxCustomBindingFactory<CustomSignaturePadView>(
                    "SignatureIsEmpty", signaturePadView => new SignaturePadViewIsEmptyBinding(signaturePadView)));

            // Three bindings for SpinnerDefaultEmpty: a hinted item source, a selection refresh,
            // and a hint taken from a resource field.
            registry.RegisterFactory(
               new MvxCustomBindingFactory<SpinnerDefaultEmpty>(
                   "ItemSourceWiHint", spinnerDefaultEmpty => new SpinnerDefaultEmptyDatasourceBinding(spinnerDefaultEmpty)));

            registry.RegisterFactory(
               new MvxCustomBindingFactory<SpinnerDefaultEmpty>(
                   "ItemSelectedRefresh", spinnerDefaultEmpty => new SpinnerDefaultEmptySelectedRefreshBinding(spinnerDefaultEmpty)));
   
            registry.RegisterFactory(
               new MvxCustomBindingFactory<SpinnerDefaultEmpty>(
                   "HintFieldResource", spinnerDefaultEmpty => new SpinnerDefaultEmptyHintFieldResourceBinding(spinnerDefaultEmpty)));

            // Lets a view model open or close the navigation drawer through an IsOpen property.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<Android.Support.V4.Widget.DrawerLayout>(
                    "IsOpen", view => new DrawerIsOpenTargetBinding(view)));

            // MaxLength is registered both here for SeekBar and further down for TextView; each
            // uses its own binding class.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<Android.Widget.SeekBar>(
                    "MaxLength", view => new SeekBarMaxLengthTargetBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<RouteSecurityCodeEditText>(
                    "CustomError", view => new RouteSecurityCodeEditErrorTasgetBinding(view)));

            // The map and planned-route map views each get ItemsSource, SelectedItem and
            // DefaultPosition bindings with separate implementations; the planned-route map also
            // binds the points of its route line.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<BindableMapView>(
                    "ItemsSource", view => new BindableMapViewDatasourceBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<BindableMapView>(
                    "SelectedItem", view => new BindableMapViewSelectedItemBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<BindableMapView>(
                    "DefaultPosition", view => new BindableMapViewDefaultPositionBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<PlannedRouteMapView>(
                    "ItemsSource", view => new PlannedRouteMapViewDatasourceBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<PlannedRouteMapView>(
                    "SelectedItem", view => new PlannedRouteMapViewSelectedItemBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<PlannedRouteMapView>(
                    "DefaultPosition", view => new PlannedRouteMapViewDefaultPositionBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<PlannedRouteMapView>(
                    "ItemsSourceLinePoints", view => new PlannedRouteMapViewDatasourceLinePoints(view)));

            // Allows the background drawable of a RelativeLayout to be set by binding.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<RelativeLayout>(
                    "BackgroundDrawable", view => new RelativeLayoutBackgroundDrawableBinding(view)));

            // Binds the position shown in the street view panorama view.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<BindableStreetViewPanoramaView>(
                    "Position", view => new BindableStreetViewPanoramaPositionBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<BindablePlaceAutocompleteFragment>(
                    "HintResource", view => new BindablePlaceAutoCompleteFragmentLayoutHintBinding(view)));

            // Min and Max bind the allowed range of the integer detail item.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems.DetailItemInt>(
                    "Min", view => new DetailItemIntMinBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems.DetailItemInt>(
                    "Max", view => new DetailItemIntMaxBinding(view)));

            // The integer item, the date-time item and both date-picker text views all reuse the
            // same TextViewTextBinding class for Text.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems.DetailItemInt>(
                    "Text", view => new TextViewTextBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<PelviDor.Mobile.Application.Droid.Controls.Views.DetailItems.DetailItemDatetime>(
                    "Text", view => new TextViewTextBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<TextViewWiDatePicker>(
                    "Text", view => new TextViewTextBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<TextViewWiPlanRouteDatePicker>(
                    "Text", view => new TextViewTextBinding(view)));

            // Three edit text types receive CustomError through their own error bindings.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<DetailItemTextEditText>(
                    "CustomError", view => new DetailItemTextErrorTargetBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<LicensePlateEditText>(
                    "CustomError", view => new LicensePlateEditTextErrorTargetBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<DetailItemListTextView>(
                    "HintOption", view => new DetailItemListHintBinding(view)));

            registry.RegisterFactory(
               new MvxCustomBindingFactory<LoadVehiclesLicensePlateEditText>(
                   "CustomError", view => new LoadVehiclesLicensePlateEditTextErrorTargetBinding(view)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<TextView>(
                    "MaxLength", view => new TextViewMaxLengthBinding(view)));

            // Both the page index and the page object of the fragment view pager can be bound.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<SolveDirectionFragmentViewPager>(
                    "CurrentPageIndex",
                    fragmentViewPager => new SolveDirectionFragmentViewPagerCurrentPageIndexTargetBinding(fragmentViewPager)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<SolveDirectionFragmentViewPager>(
                    "CurrentPage",
                    fragmentViewPager => new SolveDirectionFragmentViewPagerCurrentPageTargetBinding(fragmentViewPager)));

            // SpinnerWiError gets separate bindings for hint, item source, selected item and
            // error.
            registry.RegisterFactory(
                new MvxCustomBindingFactory<Controls.Views.SpinnerWiError.SpinnerWiError>("Hint", spinnerWiError => new SpinnerWiErrorHintBinding(spinnerWiError)));

            registry.RegisterFactory(
                new MvxCustomBindingFactory<Controls.Views.SpinnerWiError.SpinnerWiError>("ItemSource", spinnerWiError => new SpinnerWiErrorItemSourceBinding(spinnerWiError)));

            registry.RegisterFactory(
                 new MvxCustomBindingFactory<Controls.Views.SpinnerWiError.SpinnerWiError>("SelectedItem", spinnerWiError => new SpinnerWiErrorSelectedItemBinding(spinnerWiError)));

            registry.RegisterFactory(
                 new MvxCustomBindingFactory<Controls.Views.SpinnerWiError.SpinnerWiError>("Error", spinnerWiError => new SpinnerWiErrorErrorBinding(spinnerWiError)));
        }

        /// <summary>
        /// Builds the presenter from AndroidViewAssemblies, which includes the RecyclerView
        /// assembly added above, and registers that same instance as a singleton so later resolves
        /// return the presenter that was returned to the framework.
        /// </summary>
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var currentContext = this;

            var presenter = new PelviDorPresenter(currentContext.AndroidViewAssemblies);
            Mvx.IoCProvider.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            return presenter;
        }

        /// <summary>
        /// Only the barcode plugin receives a custom configuration, a list of seven scanner
        /// provider types; every other plugin falls through to the base configuration.
        /// </summary>
        protected override IMvxPluginConfiguration GetPluginConfiguration(Type plugin)
        {
            if (plugin == typeof(JalvaNex.Plugins.Barcode.Plugin))
            {
                var providers = new List<Type>
                {
                    typeof(JalvaNex.Plugins.Barcode.Droid.Zxing.ZxingScannerProvider),
                    typeof(DatawedgeScannerProvider),
                    typeof(BluetoothSppScannerProvider),
                    typeof(PelviDor.Mobile.Application.Droid.Scanner.HoneywellSdkProvider),
                    typeof(JalvaNex.Plugins.Barcode.Droid.Dorrora.DorroraProvider),
                    typeof(UnitechScannerProvider),
                    typeof(DatalogicScannerProvider)
                };

                return new BarcodePluginConfiguration(providers);
            }

            return base.GetPluginConfiguration(plugin);
        }

        public override void LoadPlugins(IMvxPluginManager pluginManager)
        {
            base.LoadPlugins(pluginManager);

            var appInfo = Mvx.IoCProvider.Resolve<IAppInfo>();
            appInfo.AppVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            appInfo.Platform = PlatformEnum.Android;
        }

        /// <summary>
        /// These services are registered before base.InitializeApp, so they can be resolved while
        /// the application initializes; lazy registration builds each one on its first resolve.
        /// </summary>
        protected override void InitializeApp(IMvxPluginManager pluginManager, IMvxApplication app)
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IDeviceKeysManager, DeviceKeysManager>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IPushNotificationsBuilderService, PushNotificationsBuilderService>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IBluetoothManager, ALVIVOPluginBluetooth>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<ILocationPermissionService, LocationPermissionService>();

            base.InitializeApp(pluginManager, app);
        }

        /// <summary>
        /// The bootstrapper is registered under its concrete type. A single scanner repository
        /// instance is registered under both of its interfaces, so either interface resolves to the
        /// same object and shares its state.
        /// </summary>
        public override void InitializeSecondary()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<BusinessLogicBootstrapper, BusinessLogicBootstrapper>();

            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IScannerProvidersIdsMapper, AlvivoScannerProvidersIdsMapper>();

            var scannersRepository = new AlvivoScannerRepository();


            Mvx.IoCProvider.RegisterSingleton<IScannersRepository>(scannersRepository);
            Mvx.IoCProvider.RegisterSingleton<IAlvivoScannersRepository>(scannersRepository);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IScannerSelector, AlvivoScannerSelector>();

            base.InitializeSecondary();
        }

        /// <summary>
        /// IAppInfo must be registered here, before LoadPlugins resolves it and fills in its
        /// version and platform.
        /// </summary>
        protected override void RegisterDefaultSetupDependencies(IMvxIoCProvider iocProvider)
        {
            base.RegisterDefaultSetupDependencies(iocProvider);
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxViewModelTypeFinder, ALVIVOViewModelTypeFinder>();
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IAppInfo, PelviDor.Mobile.Business.Logic.Common.AppInfo>();
        }


		/// <summary>
		/// Adds the executing assembly to the base view model assemblies so view models defined
		/// there can be found; the list is returned as an array.
		/// </summary>
		public override IEnumerable<Assembly> GetViewModelAssemblies()
		{
			var list = new List<Assembly>();
			list.AddRange(base.GetViewModelAssemblies());
			list.Add(ExecutableAssembly);

			return list.ToArray();
		}


        /// <summary>
        /// Hands the Android-raised exception to fatal logging without awaiting the returned task
        /// and without marking it handled.
        /// </summary>
        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            LoggingManager.Instance.FatalAsync(e.Exception);
        }

        /// <summary>
        /// Casts the exception object to Exception before handing it to fatal logging, which is not
        /// awaited.
        /// </summary>
        protected void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            LoggingManager.Instance.FatalAsync((Exception)args.ExceptionObject);
        }

        /// <summary>
        /// Runs each time the configuration-loaded message arrives. It reads the current server
        /// channel and configures Firebase from it; an exception from ConfigureFirebase is rethrown
        /// there, so Distribute is enabled only after Firebase setup succeeds or was already done.
        /// </summary>
        private async Task OnGeneralConfigurationLoadedAsync(NotificationGeneralConfigurationLoadedMessage arg)
        {
            var currentServerChannel = await Mvx.IoCProvider.Resolve<IGeneralConfiguration>().GetCurrentServerChannelAsync();
            ConfigureFirebase(ApplicationContext, currentServerChannel);
            // Lets App Center Distribute work in debuggable builds as well.
            Distribute.SetEnabledForDebuggableBuild(true);
        }

        /// <summary>
        /// Initializes Firebase once per process from a server channel's application id, API key,
        /// database URL and storage bucket. If any Firebase app already exists for the context, it
        /// returns immediately. A failure is logged as a push error and then rethrown to the
        /// caller.
        /// </summary>
        public static void ConfigureFirebase(Context context, ServerChannelInfo serverChannelInfo)
        {
            if (FirebaseApp.GetApps(context).Any()) { return; }

            try
            {
                var builder = new FirebaseOptions.Builder()
              .SetApplicationId(serverChannelInfo.FirebaseApplicationId)
              .SetApiKey(serverChannelInfo.FirebaseApiKey)
              .SetDatabaseUrl(serverChannelInfo.FirebaseDatabaseUrl)
              .SetStorageBucket(serverChannelInfo.FirebaseStorageBucket);

                // Initialize the Firebase Services
                FirebaseApp.InitializeApp(context, builder.Build());
                // The token is read straight after initialization and stored under the business
                // constant preference key for other code to pick up.
                var pushToken = FirebaseInstanceId.Instance.Token;
                Preferences.Set(BusinessConstants.FirebaseIdPreferencesKey, pushToken);
            }
            catch (Exception e)
            {
                LoggingManager.Instance.LogPushExceptionAsync("Error configuring Firebase.", e);
                throw;
            }
        }
    }
}
