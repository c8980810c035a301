using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Signature.SignatureTypes;
using MvvmCross.Views;
using PelviDor.Mobile.Application.Droid.Views;
using PelviDor.Server;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Resource = PelviDor.Mobile.Application.Droid.Resource;
using SupportFragment = Android.Support.V4.App.Fragment;
using SupportFragmentActivity = Android.Support.V4.App.FragmentActivity;

namespace Droid.Tests
{
    /// <summary>
    /// The phone, once for the test process: the server replacement on 127.0.0.1 (reached through
    /// HttpClient's proxy setting), a new install's data folder, and the app started as Android
    /// starts it, from the launcher activity.
    /// </summary>
    internal static class Phone
    {
        private static readonly Lazy<Task> _start = new Lazy<Task>(StartAsync);

        public static string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "droid-tests-" + Guid.NewGuid().ToString("N"));

        public static string ServerStateFile => Path.Combine(DataFolder, "server-state.json");

        /// <summary>
        /// What the server replacement keeps, as the office changes it.
        /// </summary>
        public static ServerStore Server { get; private set; }

        /// <summary>
        /// The screen the app came to after its start.
        /// </summary>
        public static object StartScreen { get; private set; }

        /// <summary>
        /// The app started, on the login: a test that failed may have left it elsewhere (a screen, a
        /// question): the driver answers and logs off, so one failure does not fail the tests after it.
        /// </summary>
        public static async Task EnsureStartedAsync()
        {
            await _start.Value;
            for (var tries = 0; tries < 3 && !(TopViewModel() is LoginViewModel); tries++)
            {
                try
                {
                    Answer();
                    ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
                    Menu(Mvx.IoCProvider.Resolve<ITextLanguageBinder>().GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey), seconds: 10);
                    WaitFor<object>(v => Answer() && v is LoginViewModel, 20);
                }
                catch (Exception e) when (e is TimeoutException || e is InvalidOperationException)
                {
                    ActivityThread.Current.Back();
                }
            }
        }

        /// <summary>
        /// Answers the dialogs on the screen yes (a list without buttons is closed with back); true.
        /// </summary>
        private static bool Answer()
        {
            foreach (var dialog in Dialog.Open.Where(d => d.IsShowing).Reverse().ToList())
            {
                if (dialog is AlertDialog alert && alert.GetButton((int)Android.Content.DialogButtonType.Positive).Visibility == ViewStates.Visible)
                {
                    alert.ClickButton((int)Android.Content.DialogButtonType.Positive);
                }
                else
                {
                    ActivityThread.Current.Back();
                }
            }
            return true;
        }

        private static async Task StartAsync()
        {
            Directory.CreateDirectory(DataFolder);
            var server = ServerProgram.Build(new[] { "--Port", "0", "--StateFile", ServerStateFile });
            await server.StartAsync();
            Server = (ServerStore)server.Services.GetService(typeof(ServerStore));
            HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
            ActivityThread.Current.DataDirectory = Path.Combine(DataFolder, "AppData");
            ActivityThread.Current.Launch(typeof(SplashScreen));
            // The screen after the initialization one (whose view model is no PelviDorViewModel), in its host.
            StartScreen = WaitFor<PelviDor.Mobile.Application.ViewModels.Base.PelviDorViewModel>();
        }

        /// <summary>
        /// The view model a person acts on: the newest visible and resumed fragment's, else the activity's (a
        /// placeholder MvxNullViewModel, as a pager's page may have, is none).
        /// </summary>
        public static object TopViewModel()
        {
            var top = ActivityThread.Current.TopActivity;
            if (top == null)
            {
                return null;
            }
            var screens = new List<object> { top };
            if (top is SupportFragmentActivity activity)
            {
                screens.AddRange(Visible(activity.SupportFragmentManager.Fragments));
            }
            return screens.AsEnumerable().Reverse().Select(s => (s as IMvxView)?.ViewModel).FirstOrDefault(vm => vm != null && !(vm is MvvmCross.ViewModels.MvxNullViewModel));
        }

        private static IEnumerable<SupportFragment> Visible(IEnumerable<SupportFragment> fragments)
        {
            foreach (var fragment in fragments.Where(f => f.IsVisible && f.IsResumed))
            {
                yield return fragment;
                foreach (var child in Visible(fragment.ChildFragmentManager.Fragments))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Lets the app work until the screen on top shows a view model of the type, done with its
        /// work (fails after the seconds given, 60 by default).
        /// </summary>
        public static T WaitFor<T>(Func<T, bool> ready = null, int seconds = 60) where T : class
        {
            for (var waited = 0; waited < seconds * 10; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                // A screen is shown once its view model's Initialize is done too (the view comes first).
                if (TopViewModel() is T viewModel && (viewModel as JalvaNex.Libraries.Core.ViewModels.ViewModel)?.IsBusy != true
                    && (ready == null || ready(viewModel)) && (viewModel as MvvmCross.ViewModels.IMvxViewModel)?.InitializeTask?.IsCompleted != false)
                {
                    return viewModel;
                }
                Thread.Sleep(100);
            }
            var hosted = ((ActivityThread.Current.TopActivity as IMvxView)?.ViewModel as HostViewModel)?.HostedViewModel;
            throw new TimeoutException($"The app did not show {typeof(T).Name}; on top: {TopViewModel()?.GetType().Name} (hosted: {hosted?.GetType().Name}), {(Dialog.Open.LastOrDefault(d => d.IsShowing) as AlertDialog)?.MessageText}.");
        }

        /// <summary>
        /// The app's dialog on the screen (fails after 30 s).
        /// </summary>
        public static AlertDialog WaitForDialog()
        {
            for (var waited = 0; waited < 300; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                if (Dialog.Open.LastOrDefault(d => d.IsShowing) is AlertDialog dialog)
                {
                    return dialog;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException($"The app showed no dialog; on top: {TopViewModel()?.GetType().Name}.");
        }

        /// <summary>
        /// The view with the id on the screen on top, in the activity's content or a visible
        /// fragment's view, the first that matches (waits up to 60 s for it).
        /// </summary>
        public static T View<T>(int id, Func<T, bool> matches = null) where T : View
        {
            for (var waited = 0; waited < 600; waited++)
            {
                var top = ActivityThread.Current.TopActivity;
                var screens = new List<object> { top };
                if (top is SupportFragmentActivity activity)
                {
                    screens.AddRange(Visible(activity.SupportFragmentManager.Fragments));
                }
                var found = screens.Select(s => s is Activity a ? a.ContentView : (s as SupportFragment)?.View)
                    .Where(v => v != null).SelectMany(Tree).OfType<T>().FirstOrDefault(v => v.Id == id && (matches == null || matches(v)));
                if (found != null)
                {
                    return found;
                }
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            throw new TimeoutException($"The screen shows no view {id}.");
        }

        /// <summary>
        /// The views of the type inside the view, in the order they are laid out.
        /// </summary>
        public static IEnumerable<T> ViewsIn<T>(View view) where T : View => Tree(view).Skip(1).OfType<T>();

        private static IEnumerable<View> Tree(View view)
        {
            yield return view;
            foreach (var child in (view as ViewGroup)?.ChildViews.SelectMany(Tree) ?? Enumerable.Empty<View>())
            {
                yield return child;
            }
        }

        /// <summary>
        /// The driver types the text into the view (the edit text inside it).
        /// </summary>
        public static void Type(int id, string text)
        {
            var view = View<View>(id);
            while (!(view is Android.Widget.TextView))
            {
                view = ((ViewGroup)view).ChildViews.First();
            }
            ((Android.Widget.TextView)view).Text = text;
        }

        /// <summary>
        /// The row of the list whose item matches (waits up to 60 s for it).
        /// </summary>
        public static View Row<T>(int id, Func<object, bool> item) where T : Android.Support.V7.Widget.RecyclerView
        {
            MvvmCross.Droid.Support.V7.RecyclerView.IMvxRecyclerViewHolder Find(T list) =>
                list.ViewHolders.OfType<MvvmCross.Droid.Support.V7.RecyclerView.IMvxRecyclerViewHolder>().FirstOrDefault(h => item(h.DataContext));
            return ((Android.Support.V7.Widget.RecyclerView.ViewHolder)Find(View<T>(id, list => Find(list) != null))).ItemView;
        }

        /// <summary>
        /// Picks the item of the screen's options menu with the text, as the driver taps it (waits up
        /// to the seconds given for it); on the UI thread when asked, where what the tap starts goes
        /// on after its awaits.
        /// </summary>
        public static void Menu(string text, Action each = null, int seconds = 60, bool onUiThread = false)
        {
            string last = null;
            var steady = 0;
            for (var waited = 0; waited < seconds * 10; waited++)
            {
                // What the driver does again while waiting for the item (a group the app closed opened again).
                each?.Invoke();
                var top = ActivityThread.Current.TopActivity;
                top.InvalidateOptionsMenu();
                var items = Enumerable.Range(0, top.OptionsMenu.Size()).Select(top.OptionsMenu.GetItem).Where(i => i.IsVisible && i.IsEnabled).ToList();
                // The screen is ready once its menu stays the same for half a second.
                var now = string.Join("|", items.Select(i => i.TitleFormatted?.ToString()));
                steady = now == last ? steady + 1 : 0;
                last = now;
                var item = items.FirstOrDefault(i => i.TitleFormatted?.ToString() == text);
                if (item != null && steady >= 5)
                {
                    if (onUiThread)
                    {
                        new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => top.SelectOptionsItem(item));
                    }
                    else
                    {
                        top.SelectOptionsItem(item);
                    }
                    return;
                }
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            throw new InvalidOperationException($"The menu has no {text}; it has {last}.");
        }

        /// <summary>
        /// Signs the README's driver (or the user given) in, unless the test before left the app signed
        /// in; the main list shows the deliveries.
        /// </summary>
        public static void SignIn(string user = "0010100042", string password = "ruta42")
        {
            if (TopViewModel() is LoginViewModel)
            {
                // The login clears the password as it initializes: the driver types once it has (WaitFor).
                var login = WaitFor<LoginViewModel>();
                login.User = user;
                login.Password = password;
                Menu("Continuar");
                MainPage(0);
            }
        }

        /// <summary>
        /// Opens a service's details as the driver does: taps its row in the list of the page (0
        /// deliveries, 1 pickings), sees it selected, then taps the action button.
        /// </summary>
        public static void OpenDetails(string number, int page = 0)
        {
            bool Selected(MainServicesViewModel m) => m.ServiceTypes[page].SelectedServices.Any(s => s.Id == number);
            WaitForSynced<MainServicesViewModel>(m => m.ServiceTypes?.ElementAtOrDefault(page)?.GroupedServices?
                .SelectMany(g => g.ChildrenAsObservable).Any(s => s.Id == number) == true);
            // The app builds the list again now and then (the sync, the page's first load), which clears
            // the selection: the driver, seeing the row not selected before or after the action button
            // (which then does nothing), taps it again.
            for (var taps = 1; ; taps++)
            {
                try
                {
                    if (!Selected(MainPage(page)))
                    {
                        Row<ServicesExpandableRecyclerView>(Resource.Id.servicesExpandableRecyclerView, item => (item as IServicePresentation)?.Id == number).PerformClick();
                        WaitFor<MainServicesViewModel>(Selected, 10);
                    }
                    View<View>(Resource.Id.Drawer_BaseView_OptionsFloatingActionButton).PerformClick();
                    if (WaitFor<object>(v => v is ServicesDetailViewModel || v is MainServicesViewModel m && !Selected(m), 60) is ServicesDetailViewModel)
                    {
                        break;
                    }
                }
                catch (TimeoutException) when (taps < 3)
                {
                }
            }
        }

        /// <summary>
        /// Turns the main list to the page (0 deliveries, 1 pickings; it opens on the page the last
        /// session left), as the driver swipes, until the app shows that page's list.
        /// </summary>
        public static MainServicesViewModel MainPage(int page) => WaitFor<MainServicesViewModel>(m =>
        {
            if (m.ServiceTypes?.Count > page && m.CurrentServiceType == m.ServiceTypes[page] && m.SelectedServiceTypeIndex == page)
            {
                return true;
            }
            View<JalvaNex.Libraries.Droid.Support.V4.Components.Controls.FragmentViewPager>(Resource.Id.myViewPager).SetCurrentItem(page, true);
            return false;
        });

        /// <summary>
        /// As <see cref="WaitFor{T}"/>, with the app's sync idle too (its downloads build the lists again).
        /// </summary>
        public static T WaitForSynced<T>(Func<T, bool> ready = null, int seconds = 60) where T : class
        {
            var sync = PelviDor.Mobile.Business.Logic.Sync.Synchronization.Instance.Task.GetAwaiter().GetResult();
            return WaitFor<T>(v => !sync.IsSyncing && (ready == null || ready(v)), seconds);
        }

        /// <summary>
        /// From the details: "Continuar", the amounts' "Continuar", then the signature screen once it
        /// shows a signature type (and is as the test waits for, if it says). A service without point
        /// corners is told so first: the driver closes that message. What the driver does on the
        /// amounts, if anything, comes before their "Continuar".
        /// </summary>
        public static SignatureViewModel ToSignature(Func<SignatureViewModel, bool> ready = null, Action amounts = null)
        {
            Menu("Continuar");
            WaitFor<ValorizationViewModel>();
            amounts?.Invoke();
            Menu("Continuar");
            return WaitFor<SignatureViewModel>(s =>
            {
                if (s.SelectedSignatureType == null && Dialog.Open.LastOrDefault(d => d.IsShowing) is AlertDialog message)
                {
                    message.ClickButton(Android.Content.DialogInterface.ButtonPositive);
                }

                return s.SelectedSignatureType != null && (ready == null || ready(s));
            });
        }

        /// <summary>
        /// From the details to the signature screen (<see cref="ToSignature"/>), which first shows its
        /// first signature type: the driver swipes to no signature and accepts.
        /// </summary>
        public static void FinishWithoutSignature(Action amounts = null)
        {
            var signature = ToSignature(s => s.SignatureTypes?.Any(t => t.SignatureType is NoSignatureType) == true, amounts);
            View<SignatureViewPager>(Resource.Id.pager).SetCurrentItem(signature.SignatureTypes.IndexOf(signature.SignatureTypes.First(t => t.SignatureType is NoSignatureType)), true);
            Menu("Aceptar");
        }

        /// <summary>
        /// Opens the driver's main menu (the toolbar's home) and waits for its options.
        /// </summary>
        public static HostViewModel OpenDriversMenu()
        {
            var top = ActivityThread.Current.TopActivity;
            top.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            var host = (HostViewModel)((IMvxView)top).ViewModel;
            for (var waited = 0; waited < 300 && host.MainMenuOptions.Count == 0; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            return host;
        }

        /// <summary>
        /// Logs off from the driver's main menu, as the next test (the tests share the app) finds it.
        /// </summary>
        public static void LogOff()
        {
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Menu(Mvx.IoCProvider.Resolve<ITextLanguageBinder>().GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            WaitFor<LoginViewModel>();
        }

        /// <summary>
        /// The service as the server keeps it (waits up to 60 s for it to match).
        /// </summary>
        public static JsonObject ServerService(string number, Func<JsonObject, bool> ready)
        {
            JsonObject service = null;
            for (var waited = 0; waited < 600; waited++)
            {
                if (File.Exists(ServerStateFile))
                {
                    try
                    {
                        service = (JsonNode.Parse(File.ReadAllText(ServerStateFile))?["Services"] as JsonArray)?
                            .OfType<JsonObject>().FirstOrDefault(s => (string)s["Number"] == number);
                    }
                    catch (Exception e) when (e is IOException || e is System.Text.Json.JsonException)
                    {
                        // The server is writing the file.
                    }
                    if (service != null && ready(service))
                    {
                        return service;
                    }
                }
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            return service;
        }

        /// <summary>
        /// The camera the app opened takes its picture, once it is open (up to 10 s).
        /// </summary>
        public static void TakePhoto()
        {
            for (var waited = 0; waited < 100 && !Plugin.Media.MediaImplementation.PressShutter(true); waited++)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// A code read by the camera the app opened, once it is scanning.
        /// </summary>
        public static void Scan(string code, ZXing.BarcodeFormat format = ZXing.BarcodeFormat.CODE_128)
        {
            WaitForScanner();
            ZXing.Mobile.MobileBarcodeScanner.Deliver(code, format);
        }

        /// <summary>
        /// Lets the app work until the camera it opened is scanning (up to 30 s).
        /// </summary>
        public static void WaitForScanner()
        {
            for (var waited = 0; waited < 300 && !ZXing.Mobile.MobileBarcodeScanner.IsScanning; waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
        }
    }
}
